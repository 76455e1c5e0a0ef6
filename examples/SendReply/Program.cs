/*
 * Sends a reply into a chat window: prints which application the window is taken for, sends the
 * reply with that application's paste routine, and prints the clipboard text before and after,
 * which the send puts back.
 *     SendReply <window handle> <reply JSON>
 */
using System;
using System.Windows.Forms;
using ChatMessaging;
using FindWindow;
using WindowLookup;

namespace SendReply
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SendReply <window handle> <reply JSON>");
                return 2;
            }
            int handle = int.Parse(args[0]);
            DataFollowWindowResult match = WindowMatcher.Match(handle);
            Console.WriteLine(match == null
                ? "window " + handle + " matches no application"
                : "window " + handle + " is " + match.sign + ": follow " + match.handle + ", border " + match.border);
            Console.WriteLine("clipboard before: " + Clipboard.GetText());
            MessageSender.SendMessage(handle, args[1], sendType.send, true);
            Console.WriteLine("clipboard after: " + Clipboard.GetText());
            return 0;
        }
    }
}
