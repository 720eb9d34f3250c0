using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace OpenApi.IO.Modem
{
    /// <summary>
    /// 表示通过串口以 AT 命令控制的无线猫。
    /// </summary>
    public abstract class LYModemBase
    {
        #region 字段
        protected SerialPort _Port;
        // 自上次 WaitForMessage 找到文本以来收到的文本
        private StringBuilder _Received = new StringBuilder();
        private Thread _Reader;
        #endregion

        #region 事件与属性
        /// <summary>
        /// 收到数据时发生。
        /// </summary>
        public event LYModemDataReceivedEventHandler DataReceived;
        /// <summary>
        /// 开始拨号时发生。
        /// </summary>
        public event LYModemDialStartEventHandler DialStart;
        /// <summary>
        /// 拨号命令发出后发生。
        /// </summary>
        public event LYModemDialCompletedEventHandler DialCompleted;
        /// <summary>
        /// 获取无线猫的状态。
        /// </summary>
        public LYModemState State { get; private set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 使用指定的串口名称和波特率初始化无线猫的新实例。
        /// </summary>
        protected LYModemBase(string portName, int baudRate)
        {
            this._Port = new SerialPort(portName, baudRate);
            // The reader thread reads in short slices, so that it sees the port closed.
            this._Port.ReadTimeout = 100;
            this.State = LYModemState.Closed;
        }
        #endregion

        protected abstract void _InitModem();
        protected abstract void _Dial(string phone);
        protected abstract void _HandUp();
        protected abstract void _SendSms(string phone, string message);
        public abstract void Mute();
        public abstract void ClearSMS();
        public abstract void Restart();

        #region 串口
        /// <summary>
        /// 打开串口，并开始读取无线猫发来的数据。
        /// </summary>
        public void Open()
        {
            lock (this._Received)
            {
                if (!this._Port.IsOpen)
                {
                    this._Port.Open();
                    this._Received.Clear();
                    this.State = LYModemState.Opened;
                }
                // Mono never raises SerialPort.DataReceived, so the port is read here.
                if (this._Reader == null)
                {
                    this._Reader = new Thread(this._Read) { IsBackground = true };
                    this._Reader.Start();
                }
            }
        }

        /// <summary>
        /// 关闭串口。
        /// </summary>
        public void Close()
        {
            lock (this._Received)
            {
                if (this._Port.IsOpen) { this._Port.Close(); }
                this.State = LYModemState.Closed;
                Monitor.PulseAll(this._Received);
            }
        }

        /// <summary>
        /// 发送一条以回车结束的 AT 命令。
        /// </summary>
        protected void _Write(string command)
        {
            if (!this._Port.IsOpen) { this.Open(); }
            this._Port.Write(command + "\r");
        }

        private void _Read()
        {
            byte[] buffer = new byte[1024];
            while (true)
            {
                int count = 0;
                try { count = this._Port.BaseStream.Read(buffer, 0, buffer.Length); }
                catch (TimeoutException) { }
                catch (Exception) { if (this._Port.IsOpen) { lock (this._Received) { this._Reader = null; } return; } }
                if (count > 0)
                {
                    string text = this._Port.Encoding.GetString(buffer, 0, count);
                    // Raised first, so that a handler has seen the text that ends a WaitForMessage.
                    if (this.DataReceived != null) { this.DataReceived(this, new LYModemDataReceivedEventArgs(text)); }
                    lock (this._Received)
                    {
                        this._Received.Append(text);
                        Monitor.PulseAll(this._Received);
                    }
                }
                lock (this._Received)
                {
                    // Open may have opened the port again meanwhile: then this thread reads on.
                    if (!this._Port.IsOpen) { this._Reader = null; return; }
                }
            }
        }

        /// <summary>
        /// 等待无线猫发来指定的文本。
        /// </summary>
        /// <param name="text">等待的文本。</param>
        /// <param name="milliseconds">最长等待的毫秒数。</param>
        /// <returns>在时限内收到该文本时为 True；超时或串口关闭时为 False。</returns>
        public bool WaitForMessage(string text, int milliseconds)
        {
            DateTime stop = DateTime.Now.AddMilliseconds(milliseconds);
            lock (this._Received)
            {
                while (true)
                {
                    string received = this._Received.ToString();
                    int index = received.IndexOf(text);
                    if (index >= 0)
                    {
                        this._Received.Remove(0, index + text.Length);
                        return true;
                    }
                    TimeSpan left = stop - DateTime.Now;
                    if (left <= TimeSpan.Zero || !this._Port.IsOpen) { return false; }
                    Monitor.Wait(this._Received, left);
                }
            }
        }
        #endregion

        #region 拨号与短信
        /// <summary>
        /// 拨打指定的电话号码。
        /// </summary>
        public void Dial(string phone)
        {
            this.Open();
            this.State = LYModemState.Dialing;
            if (this.DialStart != null) { this.DialStart(this, EventArgs.Empty); }
            this._Dial(phone);
            // After the dial command, since the Hayes modem's check waits for its answer.
            this._InitModem();
            if (this.DialCompleted != null) { this.DialCompleted(this, EventArgs.Empty); }
        }

        /// <summary>
        /// 挂断电话。
        /// </summary>
        public void HandUp()
        {
            this._HandUp();
            this.State = LYModemState.HandUp;
        }

        /// <summary>
        /// 发送短消息。
        /// </summary>
        public void SendSms(string phone, string message)
        {
            this.Open();
            this._InitModem();
            this._SendSms(phone, message);
        }
        #endregion
    }
}
