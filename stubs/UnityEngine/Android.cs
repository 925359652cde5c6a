// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject). Android is not on these
// machines, and the only Java code the game reaches is a pay SDK, so this is a billing stand-in that
// answers unpaid: a request whose last two arguments name an object and its callback method gets the
// cancel code "-2" sent to that callback a frame later. Only a test's own call to AnswerNextPayAsPaid
// makes the next answer "0".
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal static bool answerPaid;

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        /// <summary>Stand-in only, for a test: the next pay request is answered "0" (paid).</summary>
        public static void AnswerNextPayAsPaid()
        {
            answerPaid = true;
        }

        public void Call(string methodName, params object[] args)
        {
            if (args.Length >= 2 && args[args.Length - 2] is string target && args[args.Length - 1] is string callback)
            {
                string code = answerPaid ? "0" : "-2";
                answerPaid = false;
                int frame = Time.frameCount;
                Engine.nextFrame.Add((frame, () => GameObject.Find(target)?.SendMessage(callback, code)));
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return GetStatic<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
