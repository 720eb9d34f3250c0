/*
 * Carries received modem text to data-received handlers; Text is set only by the constructor and
 * is read-only outside.
 */
using System;

namespace OpenApi.IO.Modem
{
    /// <summary>
    /// 无线猫接收数据事件参数
    /// </summary>
    public class LYModemDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 获取接收到的文本。
        /// </summary>
        public string Text { get; private set; }

        public LYModemDataReceivedEventArgs(string text) { this.Text = text; }
    }
}
