/*
 * Defines attributes that tag serialized fields with one stored value each: a name plus a dirty
 * flag, a minimum, a method name, or no value at all. The constructors only store their arguments.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing
{
	public sealed class GetSetAttribute : PropertyAttribute
	{
		public readonly string name;
		public bool dirty;

		public GetSetAttribute(string name)
		{
			this.name = name;
		}
	}

	public sealed class MinAttribute : PropertyAttribute
	{
		public readonly float min;

		public MinAttribute(float min)
		{
			this.min = min;
		}
	}

	public sealed class TrackballAttribute : PropertyAttribute
	{
		public readonly string method;

		public TrackballAttribute(string method)
		{
			this.method = method;
		}
	}

	public sealed class TrackballGroupAttribute : PropertyAttribute
	{
		public TrackballGroupAttribute() {}
	}
}
