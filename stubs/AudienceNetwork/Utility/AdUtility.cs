// Stand-in for Audience Network AdUtility: only height(), the screen height in density-independent points.
using UnityEngine;

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        // The display density of the stand-in phone: a 720x1280 screen is an xhdpi (2x) device.
        private const double Density = 2.0;

        public static double height()
        {
            return Screen.height / Density;
        }
    }
}
