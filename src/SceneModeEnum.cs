/// <summary>
/// How hidden-object scenes are shown, read as a number from Configuration's sceneArMode:
/// 0 only 2D, 1 only 3D (AR), 2 both (3D where AR is supported).
/// </summary>
public enum SceneModeEnum
{
	Only2D,
	Only3D,
	Both
}
