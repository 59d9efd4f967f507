// Stand-in of a gamepad device: it only keeps the last rumble sent to its motors.
namespace GamepadStandIn
{
    public static class Gamepad
    {
        static float lowFrequency, highFrequency, duration;

        /// <summary>
        /// Runs the low and high frequency motors (0 to 1) for duration seconds.
        /// </summary>
        public static void SetRumble(float low, float high, float duration)
        {
            lowFrequency = low;
            highFrequency = high;
            Gamepad.duration = duration;
        }
    }
}
