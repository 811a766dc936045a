// Stand-in for the framework's text-input callback (bririlin.unity.ui.OnFinishMethod).
namespace bririlin.unity.ui
{
	public delegate void OnFinishMethod(string text);
}
