// Stand-in of a gamepad device: it only keeps the last rumble sent to its motors.
namespace GamepadStandIn
{
    public static class Gamepad
    {
        public static float LowFrequency { get; private set; }
        public static float HighFrequency { get; private set; }
        public static float Duration { get; private set; }

        /// <summary>
        /// Runs the low and high frequency motors (0 to 1) for duration seconds.
        /// </summary>
        public static void SetRumble(float low, float high, float duration)
        {
            LowFrequency = low;
            HighFrequency = high;
            Duration = duration;
        }
    }
}
