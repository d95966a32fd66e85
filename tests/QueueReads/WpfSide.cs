// Test helper: what QueueDisplay's model sources take from the WPF program around them. Program
// holds the database as QueueDisplay's Program does; MessageBox keeps the last message.
namespace QueueDisplay
{
    static class Program
    {
        public static DatabaseHelper.Database DataBase;
    }
}

namespace System.Windows
{
    static class MessageBox
    {
        public static string LastMessage;

        public static void Show(string text)
        {
            LastMessage = text;
        }
    }
}
