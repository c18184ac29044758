/*
 * Hooks Unity's log stream when constructed. For each message logged as an Exception, it builds a
 * text report with the message, the stack trace, device and memory figures, the scene, the server
 * URL, account and deck details and the bundle version. The report is written to a timestamped
 * file under Application.dataPath or sent by SMTP mail, chosen by the constructor flag.
 */
using UnityEngine;
using System.IO;

using System;
using System.Net.Mail;

public class CrashReporter
{
    StreamWriter m_Writer;

    bool m_IsFileMode;

    public CrashReporter(bool isFile = false)
    {
        // The handler reads m_IsFileMode on every call, so the mode is set right after subscribing
        // and takes effect for the first exception.
        Application.logMessageReceived += ExceptionHandler;
        m_IsFileMode = isFile;
        if (isFile)
        {
            Debug.Log("Call CrashReporter::Start() on file");
        }
        else
        {
            Debug.Log("Call CrashReporter::Start() on mail");
        }
    }

    private void ExceptionHandler(string logStr, string stackTrace, LogType logType)
    {
        // Errors, asserts, warnings and plain logs are passed through without a report.
        if (logType == LogType.Exception)
        {
            string buffer = string.Format("{0} : {1}{2}", logType, logStr, Environment.NewLine);
            buffer += "========== trace ==========" + Environment.NewLine;
            buffer += string.Format("{0}{1}", stackTrace, Environment.NewLine);
            buffer += "========== system info ==========" + Environment.NewLine;

            string sysInfo = "RealTimeSinceStartup : " + Time.realtimeSinceStartup.ToString() + Environment.NewLine;
            sysInfo += "DeviceModel : " + SystemInfo.deviceModel + Environment.NewLine;
            sysInfo += "GraphicsDeviceName : " + SystemInfo.graphicsDeviceName + Environment.NewLine;
            sysInfo += "GraphicsMemorySize : " + SystemInfo.graphicsMemorySize.ToString() + Environment.NewLine;
            sysInfo += "ProcessorType : " + SystemInfo.processorType + Environment.NewLine;
            sysInfo += "SystemMemorySize : " + SystemInfo.systemMemorySize + Environment.NewLine;
            sysInfo += "PrivateMemorySize : " + GetPrivateMemorySize().ToString() + Environment.NewLine;
            sysInfo += "VirtualMemorySize : " + GetVirtualMemorySize().ToString() + Environment.NewLine;
            sysInfo += "SceneName : " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + Environment.NewLine;
            // Building the report needs Singleton<NetworkManager>, AccountManager and
            // Singleton<DataManager> to answer at the moment the exception is logged.
            sysInfo += "ConnectURL : " + Singleton<NetworkManager>.Instance.GetBaseUrl() + Environment.NewLine;
            sysInfo += "ClienVersion : " + Application.version + Environment.NewLine;
            sysInfo += "UserIdx : " + AccountManager.user_idx + Environment.NewLine;
            sysInfo += "UserDeck : " + AccountManager.GetCurrentDeckStr() + Environment.NewLine;
            sysInfo += "BundleVersion : " + Singleton<DataManager>.Instance.GetBundleVersion();

            buffer += sysInfo;

            if (m_IsFileMode)
            {
                DateTime date = DateTime.UtcNow;
                // The file name carries the UTC time to the second in yyyyMMdd_HHmmss form.
                string fileName = string.Format("CookieException_{0}.log", date.ToString("yyyyMMdd_HHmmss"));
                // The writer is opened, written and closed within each report. The field only
                // holds the last, already closed writer.
                m_Writer = new StreamWriter(Path.Combine(Application.dataPath, fileName));
                m_Writer.AutoFlush = true;
                m_Writer.Write(buffer);
                m_Writer.Close();
            }
            else
            {
                SendMail(buffer);
            }
        }
    }

    /// <summary>
    /// Both memory helpers query the current process through System.Diagnostics and return sizes in
    /// bytes.
    /// </summary>
    private long GetPrivateMemorySize()
    {
        System.Diagnostics.Process prc = System.Diagnostics.Process.GetCurrentProcess();
        return prc.PrivateMemorySize64;
    }

    private long GetVirtualMemorySize()
    {
        System.Diagnostics.Process prc = System.Diagnostics.Process.GetCurrentProcess();
        return prc.VirtualMemorySize64;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch, truncated by the cast to long.
    /// </summary>
    private long GetUTCUnixTime()
    {
        DateTime now = System.DateTime.UtcNow;
        // Convert 'DateTime' to 'UNIX Time'.
        return (long)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
    }

    // Mail case
    private void SendMail(string log)
    {
        // The subject time is UTC, the same clock the file name uses.
        DateTime now = System.DateTime.UtcNow;

        MailMessage message = new MailMessage();
        message.From = new MailAddress("crash_sender@reports.example");
        message.To.Add("crash_receiver@reports.example");
        message.Subject = "CookieSoccer CrashReport - " + now.ToString("yyyy-MM-dd HH:mm:ss");
        message.SubjectEncoding = System.Text.Encoding.UTF8;
        message.Body = log;
        message.BodyEncoding = System.Text.Encoding.UTF8;

        // Port 587 with SSL and without default credentials. Send is synchronous, so the log
        // handler waits until the server answers or the call throws.
        SmtpClient client = new SmtpClient("mail.reports.example", 587);
        client.UseDefaultCredentials = false;
        client.EnableSsl = true;
        client.DeliveryMethod = SmtpDeliveryMethod.Network;

        client.Send(message);
    }
}
