/*
 * Runs a program synchronously, without a shell or console window, and returns its exit code.
 */
using System.Diagnostics;

namespace OpenApi.Shell
{
    /// <summary>
    /// 运行外部程序。
    /// </summary>
    public static class LYShell
    {
        /// <summary>
        /// 启动程序并等待其结束。
        /// </summary>
        /// <param name="fileName">程序文件名</param>
        /// <param name="arguments">命令行参数</param>
        /// <returns>程序的退出码</returns>
        public static int Run(string fileName, string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
            // UseShellExecute must be false for CreateNoWindow to take effect, and the file name
            // is then started as an executable rather than opened as a document.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
