// Stand-in for TouchScript's TouchScript.Gestures namespace: BuildingUpgradePanelBehaviour imports it but uses none
// of its gestures (touch goes through the project's DG.Input.MapGestures); a namespace cannot be declared empty,
// so it holds this placeholder.
namespace TouchScript.Gestures
{
    internal static class GesturesNamespace
    {
    }
}
