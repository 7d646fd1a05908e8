/*
 * Looks up UI strings by ID in a dictionary that the static constructor fills once, each entry
 * holding an English and a Japanese text, and returns the text for the current Language. Language
 * is a process-wide static, so Program setting it first affects every later Get call.
 */
using System.Collections.Generic;

namespace CloningTool
{
    public class StringResources
    {
        public enum LanguageEnum
        {
            English = 0,
            Japanese,
        }

        public class Entry
        {
            public string English { get; private set; }
            public string Japanese { get; private set; }

            public Entry(string inEnglish, string inJapanese)
            {
                English = inEnglish;
                Japanese = inJapanese;
            }
        }

        public const string RES_TITLE = "res_title";
        public const string MSG_START = "msg_start";
        public const string MSG_COMPLETED = "msg_completed";
        public const string MSG_NOTFOUND = "msg_notfound";

        /// <summary>
        /// English until changed; Program sets it to Japanese at startup.
        /// </summary>
        public static LanguageEnum Language { get; set; } = LanguageEnum.English;

        /// <summary>
        /// Keys are the four ID constants above, each registered exactly once in the static
        /// constructor.
        /// </summary>
        static readonly Dictionary<string, Entry> resources;

        static StringResources()
        {
            resources = new Dictionary<string, Entry>();

            resources[RES_TITLE] = new Entry(
                "xSync Classroom Cloning Support",
                "xSync Classroom クローニングサポート");

            resources[MSG_START] = new Entry(
                "(Need Translation)",
                "初期化処理を実施します。\r\nよろしいですか？");

            resources[MSG_COMPLETED] = new Entry(
                "(Need Translation)",
                "初期化完了しました。");

            resources[MSG_NOTFOUND] = new Entry(
                "(Need Translation)",
                "初期化対象アプリがありませんでした。");
        }

        public static string Get(string inID)
        {
            // The dictionary indexer throws KeyNotFoundException for an ID that is not registered.
            var entry = resources[inID];
            switch (Language)
            {
                case LanguageEnum.English:
                // Shares its branch with English, so a LanguageEnum value outside the two defined
                // ones falls back to the English text.
                default:
                    return entry.English;

                case LanguageEnum.Japanese:
                    return entry.Japanese;
            }
        }
    }
}
