/*
 * Holds shared constant values for the devices namespace: a single-character parameter delimiter
 * and several fixed strings, with no logic or state.
 */
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.Devices
{
    public class DevConstants
    {
        public const char PARAMETER_DELIMITER = '|';

        public const string SKIP_THE_USE_OF_THE_ACTION_RESULT = "skip";

        public const string MESSAGE_ID = "MessageID";

        public const string DISPLAY_MESSAGE = "DisplayMessage";

        public const string EMPTY_DEVICE = "No Device Detected";
    }
}
