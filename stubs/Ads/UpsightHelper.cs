// Stands in for the Upsight helper script of the UpsightHelper prefab (Upsight marketing and interstitial ads).
// No ad network is reached: no interstitial is shown.
using UnityEngine;

public class UpsightHelper : MonoBehaviour
{
    public static void ShowInterstitial()
    {
    }
}
