// Stand-in for TouchScript's TouchScript.Gestures namespace: BuildingUpgradePanelBehaviour imports it but uses none
// of its gestures (touch goes through the project's DG.Input.MapGestures), so it is declared empty.
namespace TouchScript.Gestures
{
}
