/*
 * Pastes one reply into a chosen chat window and can restore the clipboard text that was there
 * before. The window is resolved through Match into a result that carries a handle and a sign,
 * and the sign picks one PasteSender routine, which does the paste. A static flag turns away calls
 * that arrive while a send is running. The clipboard calls need a single-threaded apartment
 * thread, as Windows Forms requires.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using FindWindow;
using WindowLookup;
using ClipboardPasting;

namespace ChatMessaging
{
    internal class MessageSender : WindowMatcher
    {
        /// <summary>
        /// windowId is used both for the lookup and by the chosen paste routine; type and fileType
        /// are passed through unchanged, and fileType is JSON when omitted.
        /// </summary>
        public static void SendMessage(int windowId, string content, sendType type, bool restoreClipboard, FindWindow.FileType fileType = FindWindow.FileType.JSON)
        {
            // A call made while another send is running returns at once and reports nothing; the
            // flag is static, so all callers share it.
            if (!isIdle)
            {
                return;
            }
            DataFollowWindowResult dataFollowWindowResult = MessageSender.Match(windowId, false);
            string text = "";
            if (restoreClipboard)
            {

                // The text is read before the lookup result is checked, so it is read even when
                // the send is then abandoned; Clipboard.GetText returns an empty string, not null,
                // when the clipboard holds no text.
                text = Clipboard.GetText();
            }
            // A missing result or a handle of zero or below ends the call without pasting and
            // without touching the clipboard.
            if (dataFollowWindowResult == null || dataFollowWindowResult.handle <= 0)
            {
                return;
            }
            // The flag is set only once a real target exists, so the early returns above never
            // leave the sender busy.
            isIdle = false;
            try
            {
                // Each sign maps to exactly one paste routine, and several signs share a routine; a
                // sign with no case here pastes nothing, but its clipboard text is still restored
                // below.
                switch (dataFollowWindowResult.sign)
                {
                    case windowSign.QQ:
                        PasteSender.PasteJsonContent(windowId, content, type, fileType);
                        break;

                    case windowSign.微信:
                        PasteSender.PasteAfterSleep(windowId, content, type, fileType);
                        break;
                    case windowSign.微信企业版:
                        PasteSender.PasteAfterBottomClickDelay(windowId, content, type, fileType);
                        break;

                    case windowSign.千牛:
                        PasteSender.PasteTextOrCopyFlag(windowId, content, type, fileType);
                        break;
                    case windowSign.拼多多PC版本:
                        PasteSender.PasteHtmlWithImageUrls(windowId, content, type, fileType);
                        break;

                    case windowSign.京麦:
                        PasteSender.PasteAtOffsetClick(windowId, content, type, fileType);
                        break;
                    case windowSign.钉钉:
                        PasteSender.PasteHtmlData(windowId, content, type, fileType);
                        break;

                    case windowSign.谷歌浏览器:
                        PasteSender.PasteAfterSleepFocus(windowId, content, type, fileType);
                        break;
                    case windowSign.QQ企点:
                        PasteSender.PasteAfterBottomClick(windowId, content, type, fileType);
                        break;

                    case windowSign._53客服:
                        PasteSender.PasteItemsWithClick(windowId, content, type, fileType);
                        break;
                    case windowSign.万能:
                        // This routine serves five different signs, so a change inside it affects all
                        // of them.
                        PasteSender.PasteTextFocus(windowId, content, type, fileType);
                        break;
                    case windowSign.CC客服:
                        PasteSender.PasteTextFocus(windowId, content, type, fileType);
                        break;
                    case windowSign.Skype:
                        PasteSender.PasteItemsWithRightClick(windowId, content, type, fileType);
                        break;

                    case windowSign.百度商桥:
                        PasteSender.PasteAtLowerClick(windowId, content, type, fileType);
                        break;
                    case windowSign.忠仕商务通:
                        PasteSender.PasteTextFocus(windowId, content, type, fileType);
                        break;

                    case windowSign.逍遥模拟器:
                        PasteSender.PasteTextFocus(windowId, content, type, fileType);
                        break;
                    case windowSign.LINE:
                        PasteSender.PasteAfterCenterClick(windowId, content, type, fileType);
                        break;

                    case windowSign.多多管家:
                        PasteSender.PasteTextAndImageToChild(windowId, content, type, fileType);
                        break;
                    case windowSign.TotalControl:
                        PasteSender.PasteTextFocus(windowId, content, type, fileType);
                        break;
                    case windowSign.用户自家_语音助手:
                        PasteSender.PasteTextAtFocusAlt(windowId, content, type, fileType);
                        break;

                    case windowSign.信源豆豆:
                        PasteSender.PasteItemsWithEnterEach(windowId, content, type, fileType);
                        break;

                    case windowSign.Knock:
                        PasteSender.Knock(windowId, content, type, fileType);
                        break;
                    case windowSign.微聊:
                        PasteSender.PasteJsonContent(windowId, content, type, fileType);
                        break;
                    case windowSign.Telegram:
                        PasteSender.PasteAfterFocusDelay(windowId, content, type, fileType);
                        break;
                    case windowSign.WhatsApp:
                        PasteSender.PasteAfterFocusDelay(windowId, content, type , fileType);
                        break;
                    case windowSign.custom_YO:
                        PasteSender.PasteToFirstChildWindow(windowId, content, type , fileType);
                        break;
                    case windowSign.TQ:
                        PasteSender.PasteWithShortSleeps(windowId, content, type , fileType);
                        break;
                    case windowSign.飞鸽客服工作台:
                        PasteSender.PasteWithFallbackImage(windowId, content, type , fileType);
                        break;
                    case windowSign.乐信:
                        PasteSender.PasteAfterCenterClick(windowId, content, type , fileType);
                        break;
                    case windowSign.Dou聊:
                        PasteSender.PasteAfterCenterClickDelay(windowId, content, type , fileType);
                        break;
                    case windowSign.园宝:
                        PasteSender.PasteAfterCenterClickShort(windowId, content, type , fileType);
                        break;
                }
                // Only text is written back: an image, HTML or file list that was on the clipboard
                // before the send is not restored.
                if (restoreClipboard)
                {
                    // Waits half a second so the target can read the pasted content before the
                    // clipboard is overwritten with the old text.
                    Thread.Sleep(500);
                    if (text == null)
                    {
                        text = "";
                    }
                    try
                    {
                        // Clipboard.SetText throws on an empty string and when another process holds
                        // the clipboard open; both cases go to the catch, which only writes a table
                        // message to the console.
                        Clipboard.SetText(text);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(Resources2.StringTable.PxGSRWnSo8(7498));
                    }
                }
            }
            finally
            {
                // Cleared last, after the restore, so no new send can start while the old text is
                // being put back; cleared as well when a paste routine throws, so later sends still
                // run.
                isIdle = true;
            }
        }

        private static bool isIdle = true;
    }
}
