namespace OpenApi.IO.Modem
{
    /// <summary>
    /// 表示传统的无线猫。
    /// </summary>
    public class LYModem : LYModemBase
    {
        #region 构造函数

        /// <summary>
        /// 使用指定的串口名称初始化传统无线猫的新实例。
        /// </summary>
        /// <param name="portName">指定的串口名称。</param>
        public LYModem(string portName) : base(portName, 57600) { }

        #endregion

        protected override void _InitModem()
        {
            // Fails if the modem reports no dial tone within 10 seconds.
            if (this.WaitForMessage("NO DIALTONE", 10000)) { throw new LYIOException("没有拨号音"); }
        }

        protected override void _HandUp() { this._Write("ATH0"); }

        protected override void _Dial(string phone) { this._Write("ATDT" + phone); }

        protected override void _SendSms(string phone, string message) { throw new LYIOException("没有实现该方法！"); }

        /// <summary>
        /// 将当前无线猫置为静音状态。
        /// </summary>
        public override void Mute()
        {
            // Opens the port if needed and, unlike ClearSMS, leaves it open afterwards.
            if (!this._Port.IsOpen) { this._Port.Open(); }
            this._Write("ATM0");
        }

        /// <summary>
        /// 清空当前无线猫中的所有短消息。
        /// </summary>
        public override void ClearSMS() { throw new LYIOException("没有实现该方法！"); }

        /// <summary>
        /// 重新启动当前无线猫。
        /// </summary>
        public override void Restart() { throw new LYIOException("没有实现该方法！"); }
    }
}
