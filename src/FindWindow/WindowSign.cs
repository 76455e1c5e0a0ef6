/*
 * What a window lookup gives and what a send takes: the chat application a window belongs to,
 * the match result, the reply's encoding and whether the reply is sent after it is pasted.
 */
namespace FindWindow
{
    /// <summary>
    /// One value per application that WindowMatcher recognises. The integer value is the key of
    /// the application's on/off flag in the settings file, so new values go at the end.
    /// </summary>
    public enum windowSign
    {
        QQ,
        微信,
        微信企业版,
        千牛,
        拼多多PC版本,
        钉钉,
        京麦,
        微聊,
        QQ企点,
        _53客服,
        CC客服,
        多多管家,
        百度商桥,
        忠仕商务通,
        Skype,
        LINE,
        用户自家_语音助手,
        TotalControl,
        信源豆豆,
        Knock,
        Telegram,
        WhatsApp,
        custom_YO,
        TQ,
        飞鸽客服工作台,
        乐信,
        Dou聊,
        园宝,
        逍遥模拟器,
        谷歌浏览器,
        万能
    }

    /// <summary>
    /// The window to follow (-1 for a side window that is not followed), its border width and
    /// the application it belongs to.
    /// </summary>
    public class DataFollowWindowResult
    {
        public int handle;
        public int border;
        public windowSign sign;
    }

    /// <summary>
    /// How a reply's content is encoded.
    /// </summary>
    public enum FileType
    {
        JSON
    }

    /// <summary>
    /// Whether a paste routine only pastes the reply or also presses Enter to send it.
    /// </summary>
    public enum sendType
    {
        paste,
        send
    }
}
