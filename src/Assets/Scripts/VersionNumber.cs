/*
 * Holds the app version string and derives from it a numeric bundle code and a display label that
 * appends the server type.
 */
using System;

using Zenrorel.Core;
using DG.Model;
using DG.View;
using DG.Core;

public class VersionNumber
{
    public static string Number = "1.15.41";
    public static int BundleVersionCode
    {
        get
        {
           string[] parts = Number.Split('.');
           int major = Convert.ToInt32(parts[0]);
           int minor = Convert.ToInt32(parts[1]);
           int build = Convert.ToInt32(parts[2]);
           // Each part takes two decimal digits: 1.15.41 gives 10000 + 1500 + 41 = 11541, so minor
           // and build stay distinct only below 100.
           int result = major * 10000;
           result += minor * 100;
           result += build;
           return result;
        }
    }
    public static string getVersion()
    {
        string version = "v" + Number;
        version += " " + DataManager.Instance.Get<ServerModel>().Type;
        return version;
    }
}
