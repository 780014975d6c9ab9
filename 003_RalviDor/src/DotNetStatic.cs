/*
 * Holds process-wide screen scale factors and checks whether pairs of configured base paths from
 * ValreRiaIni name the same location. Each path property reads the current ValreRiaIni values on
 * every access and passes them to ArePathsIdentical, so its result follows any change to those
 * settings.
 */
using System;

namespace RalviDor
{
    public static class DotNetStatic
    {
        /// <summary>
        /// The ratio given to SetupDPI; ScreenMod holds its reciprocal.
        /// </summary>
        public static float VB6ScreenMod = 1f;
        public static float ScreenMod = 1f;
        public static bool IsLocalNetPathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.LocalBasePath, ValreRiaIni.NetBasePath);
            }
        }
        public static bool IsLocalNetSavePathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.LocalBasePath, ValreRiaIni.NetBasePath);
            }
        }
        public static bool IsLocalNormalNetPathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.LocalBasePath, ValreRiaIni.NormalNetBasePath);
            }
        }
        public static bool IsNetNormalNetPathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.NetBasePath, ValreRiaIni.NormalNetBasePath);
            }
        }
        public static bool IsNetSaveLocalPathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.LocalModeNetBasePathSave, ValreRiaIni.LocalPath);
            }
        }
        public static bool IsNetSaveNetPathIdentical
        {
            get
            {
                return ArePathsIdentical(ValreRiaIni.LocalModeNetBasePathSave, ValreRiaIni.NetBasePath);
            }
        }

        /// <summary>
        /// Strips spaces, tabs, line breaks and slashes from both ends only, then compares ignoring
        /// case. Inner separators must still match, so C:\Data\ and c:\data are equal but C:\Data\
        /// and c:/data are not. Null or empty input always gives false.
        /// </summary>
        public static bool ArePathsIdentical(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2)) return false;
            return path1.Trim(' ', '\\', '/', '\n', '\r', '\t').Equals(path2.Trim(' ', '\\', '/', '\n', '\r', '\t'), StringComparison.OrdinalIgnoreCase);
        }

        public static void SetupDPI(float ratio)
        {
            DotNetStatic.VB6ScreenMod = ratio;
            // A ratio of zero or less is stored, but ScreenMod keeps its last value. A ratio of
            // 1.25 gives ScreenMod 0.8.
            if (DotNetStatic.VB6ScreenMod>0)
                DotNetStatic.ScreenMod = 1 / DotNetStatic.VB6ScreenMod;
        }
    }
}
