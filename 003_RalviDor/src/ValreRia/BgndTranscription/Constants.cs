/*
 * Shared protocol text for a named-pipe background transcription service: the pipe name, greeting,
 * command words, status words, reply markers and notification formats, together with numeric error
 * codes.
 */
namespace ValreRia.BgndTranscription
{
    internal static class Constants
    {
        public const string PIPE_NAME = "DgnBgndTranscription";

        public const string GREETING = "Hello";

        /// <summary>
        /// Replies are "&lt;OK&gt;", "&lt;ERROR&gt;", or a coded error made of START, the number
        /// and END; for example, ERR_SPEAKER_NOT_FOUND gives "&lt;ERROR:5&gt;".
        /// </summary>
        public const string RESPONSE_OK = "<OK>";
        public const string RESPONSE_ERROR = "<ERROR>";
        public const string RESPONSE_ERRORCODE_START = "<ERROR:";
        public const string RESPONSE_ERRORCODE_END = ">";

        public const string CMD_STATUS = "STATUS";
        public const string CMD_ADD = "ADD";
        public const string CMD_REMOVE = "REMOVE";
        public const string CMD_LIST = "LIST";
        public const string CMD_GETSPEAKERS = "GETSPEAKERS";
        public const string CMD_GETSPEAKERSWITHTOPICS = "GETSPEAKERSWITHTOPICS";
        public const string CMD_SUBSCRIBE = "SUBSCRIBE";
        public const string CMD_UNSUBSCRIBE = "UNSUBSCRIBE";

        public const string CMD_STARTQUEUE = "STARTQUEUE";
        public const string CMD_PAUSEQUEUE = "PAUSEQUEUE";
        public const string CMD_LOCKPAUSEQUEUE = "LOCKPAUSEQUEUE";
        public const string CMD_SHUTDOWN = "SHUTDOWN";
        public const string CMD_RELEASEDRAGON = "RELEASEDRAGON";
        public const string CMD_CLEARQUEUE = "CLEARQUEUE";

        /// <summary>
        /// Each status word spells the name of the Status enum member with the same meaning, from
        /// UNKNOWN through GETSPEAKERS.
        /// </summary>
        public const string STATUS_UNKNOWN = "UNKNOWN";
        public const string STATUS_INITIALIZING = "INITIALIZING";
        public const string STATUS_READY = "READY";
        public const string STATUS_PAUSED = "PAUSED";
        public const string STATUS_TRANSCRIBING = "TRANSCRIBING";
        public const string STATUS_GETSPEAKERS = "GETSPEAKERS";

        /// <summary>
        /// Composite format strings for string.Format; INFO_TRANSCRIPTIONCOMPLETED with a, b and c
        /// gives "BGNDTRANSCRIPTION_COMPLETED: a b|c".
        /// </summary>
        public const string INFO_STATUSCHANGED = "BGNDTRANSCRIPTION_STATUS: {0}";
        public const string INFO_TRANSCRIPTIONSTARTED = "BGNDTRANSCRIPTION_STARTED: {0}";
        public const string INFO_TRANSCRIPTIONCOMPLETED = "BGNDTRANSCRIPTION_COMPLETED: {0} {1}|{2}";
        public const string INFO_QUEUECHANGED = "BGNDTRANSCRIPTION_QUEUECHANGED: {0}";
    }

    internal enum Errors
    {
        /// <summary>
        /// Set apart from the 1 to 7 range, so a generic failure never collides with a specific
        /// error code.
        /// </summary>
        ERR_UNSPECIFIED = 9999,
        ERR_MISSING_PARAMETER = 1,
        ERR_INVALID_PARAMETER = 2,
        ERR_UNKNOWN_COMMAND = 3,
        ERR_FILE_NOT_FOUND = 4,
        ERR_SPEAKER_NOT_FOUND = 5,
        ERR_FILE_ALREADY_ADDED = 6,
        ERR_NOT_READY = 7
    }
}
