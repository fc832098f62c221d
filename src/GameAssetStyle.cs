/// <summary>
/// Lists seventeen asset kinds numbered implicitly from zero, PrefabObject first and
/// SceneDataStaticObject last.
/// </summary>
public enum GameAssetStyle
{
	PrefabObject,
	ImageObject,
	TextObject,
	MatObject,
	ShaderObject,
	AnimClipObject,
	AnimControlObject,
	AudioObject,
	GUISkinObject,
	FontObject,
	SceneObject,
	TerrainAssetObject,
	LightProbesObject,
	DynamicAssetObject,
	CubeMapAssetObject,
	FlareAssetObject,
	SceneDataStaticObject
}
