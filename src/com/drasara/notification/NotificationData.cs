/*
 * Holds one local notification: its id, delay, texts and repeat mode. The constructor converts the
 * delay to seconds. CheckLocalization later replaces the stored text keys with localized strings.
 */
namespace com.drasara.notification
{
    public class NotificationData
    {
        public NotificationData(int id, AddIntervalType addIntervalType, int addIntervalTime, string body, string title, string ticker, RepeatIntervalType repeatInterval)
        {
            this.id = id;
            this.addIntervalTime = CalculateAddIntervalTime(addIntervalType, addIntervalTime);
            this.body = body;
            this.title = title;
            this.ticker = ticker;
            this.repeatInterval = repeatInterval;
        }

        public int id { get; private set; }
        public int addIntervalTime { get; private set; }
        public string body { get; private set; }
        public string title { get; private set; }
        public string ticker { get; private set; }
        public RepeatIntervalType repeatInterval { get; private set; }

        /// <summary>
        /// Converts a count of the given unit to seconds by falling through each smaller unit with
        /// goto. For example, week 2 gives 2*7*24*60*60 = 1209600. An unlisted enum value leaves
        /// the number unchanged. The multiplication is unchecked, so more than 3550 weeks does not
        /// fit in an int.
        /// </summary>
        private int CalculateAddIntervalTime(AddIntervalType addIntervalType, int addIntervalTime)
        {
            int trueTime = addIntervalTime;

            switch(addIntervalType) {
                case AddIntervalType.week:
                    trueTime *= 7;
                    goto case AddIntervalType.day;
                case AddIntervalType.day:
                    trueTime *= 24;
                    goto case AddIntervalType.hour;
                case AddIntervalType.hour:
                    trueTime *= 60;
                    goto case AddIntervalType.minute;
                case AddIntervalType.minute:
                    trueTime *= 60;
                    goto case AddIntervalType.second;
                case AddIntervalType.second:
                    break;
            }

            return trueTime;
        }

        /// <summary>
        /// Treats the current body, title and ticker as lookup keys and replaces each one with the
        /// LanguageManager result.
        /// </summary>
        public void CheckLocalization()
        {
            body = LanguageManager.GetLangString(body, false);
            title = LanguageManager.GetLangString(title, false);
            ticker = LanguageManager.GetLangString(ticker, false);
        }

        public enum AddIntervalType : byte
        {
            second,
            minute,
            hour,
            day,
            week,
        }

        public enum RepeatIntervalType : byte
        {
            none,
            day,
            week,
        }
    }
}
