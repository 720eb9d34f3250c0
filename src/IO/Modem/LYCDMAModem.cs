using System.Text;

namespace OpenApi.IO.Modem
{
    /// <summary>
    /// 表示使用 CDMA 的新式无线猫。
    /// </summary>
    public class LYCDMAModem : LYModemBase
    {
        #region 构造函数

        /// <summary>
        /// 使用指定的串口名称初始化 CDMA 无线猫的新实例。
        /// </summary>
        /// <param name="portName">指定的串口名称。</param>
        public LYCDMAModem(string portName) : base(portName, 115200) { }

        #endregion

        protected override void _InitModem() { this._Write("AT+CNMI=2,2,0,0,0"); }

        protected override void _Dial(string phone) { this._Write("ATD" + phone + ";"); }

        protected override void _HandUp() { this._Write("ATH"); }

        protected override void _SendSms(string phone, string message)
        {
            // Ctrl+Z ends the message text for AT+CMGS.
            string endString = "\x1a";
            string command;

            if (message.IsIncludeChinese())
            {
                byte[] messageByte = Encoding.BigEndianUnicode.GetBytes(message);
                // Turns the UTF-16 big-endian bytes into characters one per byte via Latin-1, so
                // that writing with Latin-1 below sends the raw bytes.
                message = Encoding.GetEncoding("iso-8859-1").GetString(messageByte);      //发送中文

                // A Unicode message ends in a two-byte sequence, keeping the terminator aligned to
                // the 16-bit characters.
                endString = "\x00\x1a";
                this._Write("AT+ZMSGL=6,4");
            }

            command = string.Format("AT+CMGS=\"{0}\"\r{1}{2}", phone, message, endString);

            // The port encoding must match the one used to build the message, or the byte form is
            // lost.
            this._Port.Encoding = Encoding.GetEncoding("iso-8859-1");
            this._Port.Write(command);
        }

        /// <summary>
        /// 将当前无线猫设置为静音状态。
        /// </summary>
        public override void Mute() { throw new LYIOException("没有实现该方法！"); }

        /// <summary>
        /// 清空当前无线猫中的所有短消息。
        /// </summary>
        public override void ClearSMS()
        {
            this.Open();
            this._Write("AT+CMGD=1,4");
            this.Close();
        }

        /// <summary>
        /// 重新启动当前无线猫。启动完成的状态码为“ZIND: RUIM”。
        /// </summary>
        public override void Restart()
        {
            this.Open();
            this._Write("AT+ZPWROFF");
            // Waits up to 40 seconds for the restart code before closing the port.
            this.WaitForMessage("ZIND: RUIM", 40000);
            this.Close();
        }
    }
}
