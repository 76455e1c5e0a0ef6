/*
 * Works out which chat or service application a window belongs to by testing its label (from
 * WindowFinder.GetWindowClassName) and title against strings that StringTable.PxGSRWnSo8 returns for fixed
 * keys. It returns a DataFollowWindowResult holding the handle to follow, a border width and a
 * windowSign. Match stores its inputs in static fields and then runs one private matcher per
 * application in a fixed order, and the first non-null result wins. Each matcher first asks
 * IsDisabled, which consults SignSettingsStore only when the caller wants enabled signs alone.
 * Several applications share a title key and differ only by label, so the order of the chain
 * settles which one claims a window.
 */
using System.Diagnostics;
using FindWindow;
using Resources2;
using WindowFinding;
using WindowSignSettings;

namespace WindowLookup
{
    /// <summary>
    /// All state is static and rewritten by every Match call, so the matchers only ever see the
    /// window from the most recent call.
    /// </summary>
    internal class WindowMatcher
    {
        /// <summary>
        /// Match sets these fields before any matcher runs. Every matcher compares windowLabel and
        /// windowTitle, and most results report handle.
        /// </summary>
        private static string windowLabel;
        private static string windowTitle;
        private static int handle;
        /// <summary>
        /// When false, IsDisabled always answers false and every application is tried.
        /// </summary>
        private static bool checkEnabled;
        /// <summary>
        /// Survives across calls: it holds the last positive main-window handle that DuoduoManager
        /// found, and it stays 0 until one has been seen.
        /// </summary>
        private static int lastDuoduoHandle;

        // QQ 辅助窗口：完全相同的文本
        private static readonly int[] QQExactKeys = { 2798, 2806, 2818, 2830, 2842, 2854, 2866, 2880, 2888, 2896, 2904, 2916 };
        // QQ 辅助窗口：包含的文本
        private static readonly int[] QQPartKeys = { 2932, 2942, 2950, 2966, 2978, 2990, 3002 };

        /// <summary>
        /// Returns the first matching result, or null when every matcher declines. That includes
        /// AnyWindow declining for a small window or a disabled sign.
        /// </summary>
        public static DataFollowWindowResult Match(int windowHandle, bool onlyEnabled = false)
        {
            // The fields must be written before the chain below runs, because the matchers take no
            // arguments and read them directly.
            windowLabel = WindowFinder.GetWindowClassName(windowHandle);
            windowTitle = WindowFinder.GetWindowTitle(windowHandle);
            handle = windowHandle;
            checkEnabled = onlyEnabled;

            // QQ runs before QQEnterprise because both accept the same title and QQ claims the
            // side windows first. WhatsApp, Skype, 信源豆豆, Knock and 园宝 all test title key 3812
            // together with a label, so they run before Chrome, which needs only that title and
            // would otherwise take their windows. AnyWindow is last because it matches on size
            // alone.
            return QQ()
                ?? WeChat()
                ?? WeChatWork()
                ?? Qianniu()
                ?? PinduoduoPc()
                ?? DingTalk()
                ?? Jingmai()
                ?? WeiLiao()
                ?? QQEnterprise()
                ?? Kf53()
                ?? CcService()
                ?? DuoduoManager()
                ?? BaiduBridge()
                ?? ZhongshiBusiness()
                ?? Skype()
                ?? LINE()
                ?? VoiceAssistant()
                ?? TotalControl()
                ?? 信源豆豆()
                ?? Knock()
                ?? Telegram()
                ?? WhatsApp()
                ?? custom_YO()
                ?? TQ()
                ?? 飞鸽客服工作台()
                ?? 乐信()
                ?? Dou聊()
                ?? 园宝()
                ?? XiaoyaoEmulator()
                ?? Chrome()
                ?? AnyWindow();
        }

        /// <summary>
        /// With onlyEnabled false this always returns false. With it true, a sign whose
        /// GetSignState is false makes its matcher return null, and the chain moves on to the next
        /// matcher.
        /// </summary>
        private static bool IsDisabled(windowSign sign)
        {
            return checkEnabled && !SignSettingsStore.GetSignState(sign);
        }

        /// <summary>
        /// True when the label equals one of the QQExactKeys strings, contains one of the
        /// QQPartKeys strings, is empty, or equals the key-3014 string. This method does not check
        /// the title, so callers test it first.
        /// </summary>
        private static bool IsQQSideWindow()
        {
            foreach (int key in QQExactKeys)
            {
                if (windowLabel == StringTable.PxGSRWnSo8(key))
                {
                    return true;
                }
            }
            foreach (int key in QQPartKeys)
            {
                if (windowLabel.Contains(StringTable.PxGSRWnSo8(key)))
                {
                    return true;
                }
            }
            // An empty label also counts, so a window with no label under the QQ title is reported
            // as a side window.
            return windowLabel == "" || windowLabel == StringTable.PxGSRWnSo8(3014);
        }

        /// <summary>
        /// Under the matching title there are three outcomes: a side window gets handle -1, the
        /// key-3026 label gets null here, and any other label gets this window's handle with border
        /// 7.
        /// </summary>
        private static DataFollowWindowResult QQ()
        {
            if (IsDisabled(windowSign.QQ)) return null;
            if (windowTitle != StringTable.PxGSRWnSo8(2764)) return null;

            if (IsQQSideWindow())
            {
                return new DataFollowWindowResult() { handle = -1, border = 7, sign = windowSign.QQ };
            }
            // Returning null leaves this label to QQEnterprise, which reports this window's handle
            // for it.
            if (windowLabel == StringTable.PxGSRWnSo8(3026)) return null;
            return new DataFollowWindowResult() { handle = handle, border = 7, sign = windowSign.QQ };
        }

        /// <summary>
        /// Needs an exact title and an exact label. 乐信 and Dou聊 use the same title key 3038 only as
        /// a substring, and they run after this matcher.
        /// </summary>
        private static DataFollowWindowResult 飞鸽客服工作台()
        {
            if (IsDisabled(windowSign.飞鸽客服工作台)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3038) && windowLabel == StringTable.PxGSRWnSo8(3078))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.飞鸽客服工作台 };
            }
            return null;
        }

        /// <summary>
        /// Matches on a title substring alone, with no label test, so it claims any window whose
        /// title contains that text once the earlier matchers have declined.
        /// </summary>
        private static DataFollowWindowResult custom_YO()
        {
            if (IsDisabled(windowSign.custom_YO)) return null;
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3104)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.custom_YO };
            }
            return null;
        }

        private static DataFollowWindowResult TQ()
        {
            if (IsDisabled(windowSign.TQ)) return null;
            // Exact title plus a label substring. Both must hold.
            if (windowTitle == StringTable.PxGSRWnSo8(3130) && windowLabel.Contains(StringTable.PxGSRWnSo8(3146)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.TQ };
            }
            return null;
        }

        /// <summary>
        /// With onlyEnabled false, QQ has already returned for every side window under this title,
        /// so only the key-3026 branch can fire here. The side-window branch is reached only when
        /// QQ is disabled and QQ企点 is not.
        /// </summary>
        private static DataFollowWindowResult QQEnterprise()
        {
            if (IsDisabled(windowSign.QQ企点)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(2764))
            {
                if (IsQQSideWindow())
                {
                    return new DataFollowWindowResult() { handle = -1, border = 7, sign = windowSign.QQ企点 };
                }
                if (windowLabel == StringTable.PxGSRWnSo8(3026))
                {
                    return new DataFollowWindowResult() { handle = handle, border = 7, sign = windowSign.QQ企点 };
                }
            }
            return null;
        }

        private static DataFollowWindowResult WeChat()
        {
            if (IsDisabled(windowSign.微信)) return null;
            // Accepts one title substring or two exact titles. The label is not checked.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3156))
                || windowTitle == StringTable.PxGSRWnSo8(3180)
                || windowTitle == StringTable.PxGSRWnSo8(3234))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.微信 };
            }
            return null;
        }

        private static DataFollowWindowResult WeiLiao()
        {
            if (IsDisabled(windowSign.微聊)) return null;
            // Either of two exact titles matches, and the label is ignored.
            if (windowTitle == StringTable.PxGSRWnSo8(3252) || windowTitle == StringTable.PxGSRWnSo8(3288))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.微聊 };
            }
            return null;
        }

        private static DataFollowWindowResult WeChatWork()
        {
            if (IsDisabled(windowSign.微信企业版)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3296) || windowTitle == StringTable.PxGSRWnSo8(3354))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.微信企业版 };
            }
            return null;
        }

        private static DataFollowWindowResult Qianniu()
        {
            if (IsDisabled(windowSign.千牛)) return null;
            // Matches either the exact title together with a label substring, or the key-3428
            // label substring on its own, whatever the title is.
            if ((windowTitle == StringTable.PxGSRWnSo8(3382) && windowLabel.Contains(StringTable.PxGSRWnSo8(3412)))
                || windowLabel.Contains(StringTable.PxGSRWnSo8(3428)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.千牛 };
            }
            return null;
        }

        private static DataFollowWindowResult PinduoduoPc()
        {
            if (IsDisabled(windowSign.拼多多PC版本)) return null;
            // This branch is tested first, so a window that also has one of the six titles below
            // still gets its own handle.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3444)) && windowLabel == StringTable.PxGSRWnSo8(3486))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.拼多多PC版本 };
            }
            // Any of these six exact titles yields the same sign but reports -1 instead of this
            // window's handle.
            if (windowTitle == StringTable.PxGSRWnSo8(3502)
                || windowTitle == StringTable.PxGSRWnSo8(3522)
                || windowTitle == StringTable.PxGSRWnSo8(3540)
                || windowTitle == StringTable.PxGSRWnSo8(3588)
                || windowTitle == StringTable.PxGSRWnSo8(3622)
                || windowTitle == StringTable.PxGSRWnSo8(3654))
            {
                return new DataFollowWindowResult() { handle = -1, border = 0, sign = windowSign.拼多多PC版本 };
            }
            return null;
        }

        private static DataFollowWindowResult DingTalk()
        {
            if (IsDisabled(windowSign.钉钉)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3674))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.钉钉 };
            }
            return null;
        }

        private static DataFollowWindowResult Telegram()
        {
            if (IsDisabled(windowSign.Telegram)) return null;
            // Either title substring is enough, but the label must also contain the key-3792 text.
            // LINE and XiaoyaoEmulator reuse title key 3722 and are told apart only by their
            // labels.
            if ((windowTitle.Contains(StringTable.PxGSRWnSo8(3722)) || windowTitle.Contains(StringTable.PxGSRWnSo8(3754)))
                && windowLabel.Contains(StringTable.PxGSRWnSo8(3792)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.Telegram };
            }
            return null;
        }

        private static DataFollowWindowResult WhatsApp()
        {
            if (IsDisabled(windowSign.WhatsApp)) return null;
            // Shares title key 3812 with Chrome. It runs earlier, so the exact label decides the
            // match before Chrome's title-only test is reached.
            if (windowTitle == StringTable.PxGSRWnSo8(3812) && windowLabel == StringTable.PxGSRWnSo8(3852))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.WhatsApp };
            }
            return null;
        }

        private static DataFollowWindowResult Jingmai()
        {
            if (IsDisabled(windowSign.京麦)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3872))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.京麦 };
            }
            return null;
        }

        private static DataFollowWindowResult VoiceAssistant()
        {
            if (IsDisabled(windowSign.用户自家_语音助手)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3908) || windowTitle == StringTable.PxGSRWnSo8(3932))
            {
                // Border 8 here, against 7 for the QQ family, 3 for Kf53 and 0 everywhere else.
                return new DataFollowWindowResult() { handle = handle, border = 8, sign = windowSign.用户自家_语音助手 };
            }
            return null;
        }

        private static DataFollowWindowResult AnyWindow()
        {
            if (IsDisabled(windowSign.万能)) return null;
            // Uses the unscaled size, so the thresholds below do not depend on display scaling.
            FindWindow.Utility.WindowSize size = WindowFinder.GetWindowSizeUnscaled(handle);
            // Both limits are strict: a 301 by 201 window is claimed, but a 300 by 500 window is
            // not, and Match then returns null.
            if (size.width > 300 && size.height > 200)
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.万能 };
            }
            return null;
        }

        private static DataFollowWindowResult Chrome()
        {
            if (IsDisabled(windowSign.谷歌浏览器)) return null;
            // Tests the title alone, so it must stay after every matcher that pairs this title key
            // with a label.
            if (windowTitle == StringTable.PxGSRWnSo8(3812))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.谷歌浏览器 };
            }
            return null;
        }

        private static DataFollowWindowResult Knock()
        {
            if (IsDisabled(windowSign.Knock)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3812) && windowLabel == StringTable.PxGSRWnSo8(3960))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.Knock };
            }
            return null;
        }

        private static DataFollowWindowResult Kf53()
        {
            if (IsDisabled(windowSign._53客服)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3974))
            {
                // The only matcher that reports border 3.
                return new DataFollowWindowResult() { handle = handle, border = 3, sign = windowSign._53客服 };
            }
            return null;
        }

        private static DataFollowWindowResult CcService()
        {
            if (IsDisabled(windowSign.CC客服)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(3994) && windowLabel == StringTable.PxGSRWnSo8(4012))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.CC客服 };
            }
            return null;
        }

        private static DataFollowWindowResult DuoduoManager()
        {
            if (IsDisabled(windowSign.多多管家)) return null;
            // A label containing the key-4024 text returns this window directly.
            if (windowLabel.Contains(StringTable.PxGSRWnSo8(4024)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.多多管家 };
            }
            // A label equal to the key-4044 text is redirected to the main window of the process
            // named by key 4062.
            if (windowLabel == StringTable.PxGSRWnSo8(4044))
            {
                // 使用主进程窗口，取不到时沿用上次的句柄
                Process[] processes = Process.GetProcessesByName(StringTable.PxGSRWnSo8(4062));
                // Only the first process with that name is used. If none is running, handle keeps
                // the matched window's own value.
                if (processes.Length != 0)
                {
                    int mainHandle = processes[0].MainWindowHandle.ToInt32();
                    // MainWindowHandle is zero when the process currently has no main window, and
                    // then the last positive handle is reused. For example, if one call finds 1234
                    // and stores it, a later call that gets 0 still returns 1234.
                    if (mainHandle > 0)
                    {
                        lastDuoduoHandle = mainHandle;
                        handle = mainHandle;
                    }
                    else
                    {
                        handle = lastDuoduoHandle;
                    }
                }
                // Returned even when no process was found, in which case it carries the matched
                // window's own handle.
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.多多管家 };
            }
            return null;
        }

        private static DataFollowWindowResult BaiduBridge()
        {
            if (IsDisabled(windowSign.百度商桥)) return null;
            if (windowTitle == StringTable.PxGSRWnSo8(4084) && windowLabel == StringTable.PxGSRWnSo8(4102))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.百度商桥 };
            }
            return null;
        }

        private static DataFollowWindowResult ZhongshiBusiness()
        {
            if (IsDisabled(windowSign.忠仕商务通)) return null;
            // Needs substrings in both the title and the label, not exact values.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(4126)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4158)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.忠仕商务通 };
            }
            return null;
        }

        private static DataFollowWindowResult Skype()
        {
            if (IsDisabled(windowSign.Skype)) return null;
            // Exact title key 3812 plus its own exact label. It must precede Chrome.
            if (windowTitle == StringTable.PxGSRWnSo8(3812) && windowLabel == StringTable.PxGSRWnSo8(4172))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.Skype };
            }
            return null;
        }

        private static DataFollowWindowResult 信源豆豆()
        {
            if (IsDisabled(windowSign.信源豆豆)) return null;
            // Same shape as Skype; only the label value differs.
            if (windowTitle == StringTable.PxGSRWnSo8(3812) && windowLabel == StringTable.PxGSRWnSo8(4186))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.信源豆豆 };
            }
            return null;
        }

        private static DataFollowWindowResult LINE()
        {
            if (IsDisabled(windowSign.LINE)) return null;
            // Shares title key 3722 with Telegram and XiaoyaoEmulator, and the label substring
            // separates them.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3722)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4198)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.LINE };
            }
            return null;
        }

        private static DataFollowWindowResult XiaoyaoEmulator()
        {
            if (IsDisabled(windowSign.逍遥模拟器)) return null;
            // Runs late in the chain, so a window whose label also fits LINE's or Telegram's test
            // goes to them first.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3722)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4210)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.逍遥模拟器 };
            }
            return null;
        }

        private static DataFollowWindowResult TotalControl()
        {
            if (IsDisabled(windowSign.TotalControl)) return null;
            // Exact title only, with no label test.
            if (windowTitle == StringTable.PxGSRWnSo8(4224))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.TotalControl };
            }
            return null;
        }

        private static DataFollowWindowResult 乐信()
        {
            if (IsDisabled(windowSign.乐信)) return null;
            // Uses the same title key as 飞鸽客服工作台, but only as a substring. The label substring
            // tells 乐信 from Dou聊.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3038)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4250)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.乐信 };
            }
            return null;
        }

        private static DataFollowWindowResult Dou聊()
        {
            if (IsDisabled(windowSign.Dou聊)) return null;
            // Runs after 乐信, so a label containing both texts goes to 乐信.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3038)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4264)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.Dou聊 };
            }
            return null;
        }

        private static DataFollowWindowResult 园宝()
        {
            if (IsDisabled(windowSign.园宝)) return null;
            // Tests title key 3812 as a substring, whereas the other matchers using that key
            // require it exactly. A title equal to it still reaches this matcher before Chrome.
            if (windowTitle.Contains(StringTable.PxGSRWnSo8(3812)) && windowLabel.Contains(StringTable.PxGSRWnSo8(4288)))
            {
                return new DataFollowWindowResult() { handle = handle, border = 0, sign = windowSign.园宝 };
            }
            return null;
        }
    }
}
