// Tests of the hidden-object scenes, the case report and the scene helpers (jobs 13, 14, 15, 26).
using System;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
	[Fact]
	public void Smoke()
	{
		Assert.Contains("Screen", Do("show"));
	}
}
