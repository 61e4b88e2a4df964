/*
 * Replaces the content of a pinned Windows Phone tile with flip-tile data, but only when the OS
 * version is at least the targeted one. The FlipTileData and ShellTile types are loaded by
 * assembly-qualified name and driven through reflection. Each flip-tile property is set through
 * SetProperty before ShellTile.Update is invoked by name on the matching tile.
 */
using System;
using System.Reflection;

namespace DorreTor.module
{
	public class CheckOSVersion
	{
        /// <summary>
        /// Compared component by component: an OS reporting 7.10.8858.136 passes, while 7.10.8107
        /// fails because its build 8107 is below 8858.
        /// </summary>
        private static Version TargetedVersion = new Version(7, 10, 8858);
        public static Boolean IsTargetedVersion
        {
            get
            {
                if (Environment.OSVersion.Version >= TargetedVersion)
                    return true;
                else
                    return false;
            }
        }

        private static void SetProperty(object instance, string name, object value)
        {
            // Finds the public property by name and calls its setter; a misspelled name makes
            // GetProperty return null, and the call then throws.
            instance.GetType().GetProperty(name).GetSetMethod().Invoke(instance, new object[] { value });
        }

        public static void UpdateFlipTile(Uri tileId, Uri smallBackgroundImage, Uri backgroundImage, Uri backBackgroundImage, Uri wideBackgroundImage, Uri wideBackBackgroundImage)
        {
            // Below the targeted version the method returns without touching any tile.
            if (IsTargetedVersion)
            {
                var FlipTileDataType = Type.GetType("Microsoft.Phone.Shell.FlipTileData, Microsoft.Phone");
                var ShellTileType = Type.GetType("Microsoft.Phone.Shell.ShellTile, Microsoft.Phone");

                foreach (var tile in Microsoft.Phone.Shell.ShellTile.ActiveTiles)
                {
                    // Matches by comparing string forms of the URIs; only the first matching tile
                    // is updated, because of the break below.
                    if (tile.NavigationUri.ToString() == tileId.ToString())
                    {
                        var flipTileData = FlipTileDataType.GetConstructor(new Type[] { }).Invoke(null);
                        SetProperty(flipTileData, "Title", DorreTor.lang.AppResource.AppTitle);
                        // Resets the badge count and clears both back-content texts; both titles
                        // take the app title.
                        SetProperty(flipTileData, "Count", 0);
                        SetProperty(flipTileData, "BackTitle", DorreTor.lang.AppResource.AppTitle);
                        SetProperty(flipTileData, "BackContent", String.Empty);
                        SetProperty(flipTileData, "SmallBackgroundImage", smallBackgroundImage);
                        SetProperty(flipTileData, "BackgroundImage", backgroundImage);
                        SetProperty(flipTileData, "BackBackgroundImage", backBackgroundImage);
                        SetProperty(flipTileData, "WideBackgroundImage", wideBackgroundImage);
                        SetProperty(flipTileData, "WideBackBackgroundImage", wideBackBackgroundImage);
                        SetProperty(flipTileData, "WideBackContent", String.Empty);
                        // Update is called by name, so the shell type does not have to be
                        // referenced at compile time.
                        ShellTileType.GetMethod("Update").Invoke(tile, new object[] { flipTileData });
                        break;
                    }
                }

                
            }
        }
    }

    public class FlipTileData
    {
        public string SmallBackgroundImage { get; set; }

        public string BackgroundImage { get; set; }
        public string BackBackgroundImage { get; set; }

        public string WideBackgroundImage { get; set; }
        public string WideBackBackgroundImage { get; set; }
    }
}
