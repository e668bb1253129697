// STAND-IN for Expedite Base (iebase.exe). Transfer Manager's Session writes BaseIn.msg in the
// Expedite Base folder and starts <folder>\iebase.exe there (working directory = that folder)
// without waiting. This program reads that BaseIn.msg, sends each file into the Information
// Exchange stand-in (stubs/InfoExchange) through its FTP interface, and writes BaseOut.msg.
//
// Run:      cd <folder> && mono iebase.exe        (arguments are accepted and ignored)
// Reads:    BaseIn.msg in the working directory; iebase.pro in this program's own folder.
//           Syntax as ExpediteSupport.cs reads it: "#" starts a comment to the end of the line,
//           ";" ends a command, a command is a verb followed by NAME(value) parameters, names in
//           any case.
// BaseIn.msg commands (the two that Session writes):
//   send fileid(<path>) account(<ACCT>) userid(<USER>) [class(<CLS>)];
//        -> FTP STOR ACCT.USER.CLS.<file name>   (class empty: ACCT.USER..<file name>)
//   sendedi fileid(<path>) [class(<alias>)];
//        -> FTP CWD edi(<alias>) (no class: CWD edi), then STOR <file name>
//   <path> may use "\" as the folder separator.
// iebase.pro (the mailbox this program logs in as, password in plain text):
//   IDENTIFY IEACCOUNT(ACCT) IEUSERID(USER) IEPASSWORD(secret);
// FTP: the stand-in's plain FTP on 127.0.0.1:2121, one connection per command: USER ACCT.USER,
// PASS, TYPE I, [CWD], PASV, STOR, QUIT; the server answers the upload "226 ... MSGID=<id>".
// BaseOut.msg (replaced on each run): one line per BaseIn.msg command, in order,
//   RETURN(00000) <VERB> FILEID(..) [ACCOUNT(..) USERID(..)] CLASS(..) MSGID(<id>);
//   RETURN(nnnnn) <VERB> FILEID(..) [ACCOUNT(..) USERID(..)] CLASS(..) ERRTEXT(<text>);
// or, if nothing could be read (no BaseIn.msg, no usable profile), the single line
//   RETURN(00016) ERRTEXT(<text>);
// Codes: 00000 sent; 00008 local file missing; 00012 refused by the server or the connection
// failed. Exit code = the highest code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace IeBase
{
    static class Program
    {
        static int Main(string[] args)
        {
            var lines = new List<string>();
            int worst = 0;
            try
            {
                string account = null, user = null, password = "";
                foreach (var c in ParseCommands(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iebase.pro"))))
                {
                    if (c[""] == "IDENTIFY")
                    {
                        account = Get(c, "IEACCOUNT"); user = Get(c, "IEUSERID"); password = Get(c, "IEPASSWORD");
                    }
                }
                if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(user)) throw new Exception("iebase.pro: IDENTIFY IEACCOUNT(..) IEUSERID(..) missing");

                foreach (var c in ParseCommands(File.ReadAllText("BaseIn.msg")))
                {
                    int code; string result;
                    string echo = c[""] + " FILEID(" + Get(c, "FILEID") + ")"
                        + (c[""] == "SEND" ? " ACCOUNT(" + Get(c, "ACCOUNT") + ") USERID(" + Get(c, "USERID") + ")" : "")
                        + " CLASS(" + Get(c, "CLASS") + ")";
                    try
                    {
                        result = "MSGID(" + Send(c, account + "." + user, password) + ")";
                        code = 0;
                    }
                    catch (CodedException ex) { code = ex.Code; result = "ERRTEXT(" + Clean(ex.Message) + ")"; }
                    catch (Exception ex) { code = 12; result = "ERRTEXT(" + Clean(ex.Message) + ")"; }
                    lines.Add("RETURN(" + code.ToString("00000") + ") " + echo + " " + result + ";");
                    worst = Math.Max(worst, code);
                }
            }
            catch (Exception ex)
            {
                lines.Clear();
                lines.Add("RETURN(00016) ERRTEXT(" + Clean(ex.Message) + ");");
                worst = 16;
            }
            File.WriteAllLines("BaseOut.msg", lines);
            foreach (string l in lines) Console.WriteLine(l);
            return worst;
        }

        /// <summary>Sends one BaseIn.msg command (send or sendedi); returns the server's message ID.</summary>
        static string Send(Dictionary<string, string> c, string login, string password)
        {
            string fileId = Get(c, "FILEID");
            string local = fileId.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(local)) throw new CodedException(8, "file not found: " + fileId);
            string name = Path.GetFileName(local);
            string cls = Get(c, "CLASS");
            using (var ftp = new Ftp("127.0.0.1", 2121, login, password))
            {
                string remote;
                if (c[""] == "SEND")
                {
                    remote = Get(c, "ACCOUNT") + "." + Get(c, "USERID") + "." + cls + "." + name;
                }
                else
                {
                    ftp.Command(cls == "" ? "CWD edi" : "CWD edi(" + cls + ")", '2');
                    remote = name;
                }
                string reply = ftp.Store(remote, local);
                return Regex.Match(reply, @"MSGID=(\S+)").Groups[1].Value;
            }
        }

        /// <summary>Splits text in the Expedite syntax into commands: key "" holds the upper-cased
        /// verb, other keys the upper-cased parameter names, values trimmed (spaces inside kept).</summary>
        static List<Dictionary<string, string>> ParseCommands(string text)
        {
            var clean = new StringBuilder();
            bool comment = false;
            foreach (char ch in text)
            {
                if (ch == '#') comment = true;
                else if (ch == '\n') comment = false;
                if (!comment) clean.Append(char.IsWhiteSpace(ch) ? ' ' : ch);
            }
            var result = new List<Dictionary<string, string>>();
            foreach (string raw in clean.ToString().Split(';'))
            {
                string s = raw.Trim();
                if (s.Length == 0) continue;
                var cmd = new Dictionary<string, string>();
                int i = 0;
                while (i < s.Length && s[i] != ' ' && s[i] != '(') i++;
                cmd[""] = s.Substring(0, i).ToUpperInvariant();
                while (i < s.Length)
                {
                    int open = s.IndexOf('(', i);
                    if (open < 0) break;
                    int depth = 0, close = open;
                    for (; close < s.Length; close++)
                    {
                        if (s[close] == '(') depth++;
                        else if (s[close] == ')' && --depth == 0) break;
                    }
                    cmd[s.Substring(i, open - i).Trim().ToUpperInvariant()] = s.Substring(open + 1, Math.Min(close, s.Length) - open - 1).Trim();
                    i = close + 1;
                }
                result.Add(cmd);
            }
            return result;
        }

        static string Get(Dictionary<string, string> c, string name) => c.TryGetValue(name, out string v) ? v : "";

        static string Clean(string s) => s.Replace('(', '[').Replace(')', ']').Replace(';', ',').Replace('\r', ' ').Replace('\n', ' ');
    }

    class CodedException : Exception
    {
        public readonly int Code;
        public CodedException(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>A minimal passive-mode FTP client for the stand-in's server (single-line replies):
    /// login, TYPE I, commands, STOR.</summary>
    sealed class Ftp : IDisposable
    {
        readonly TcpClient control;
        readonly StreamReader reader;
        readonly StreamWriter writer;

        public Ftp(string host, int port, string user, string password)
        {
            control = new TcpClient { ReceiveTimeout = 60000, SendTimeout = 60000 };
            control.Connect(host, port);
            var enc = new UTF8Encoding(false);
            reader = new StreamReader(control.GetStream(), enc);
            writer = new StreamWriter(control.GetStream(), enc) { NewLine = "\r\n", AutoFlush = true };
            Check(ReadReply(), '2');
            Command("USER " + user, '3');
            Command("PASS " + password, '2');
            Command("TYPE I", '2');
        }

        /// <summary>Sends a command and returns the reply, which must start with the digit.</summary>
        public string Command(string line, char ok)
        {
            writer.WriteLine(line);
            return Check(ReadReply(), ok);
        }

        /// <summary>Uploads a local file under the remote name; returns the final (226) reply.</summary>
        public string Store(string remoteName, string localPath)
        {
            Match m = Regex.Match(Command("PASV", '2'), @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
            string host = string.Join(".", Enumerable.Range(1, 4).Select(k => m.Groups[k].Value));
            int port = int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value);
            using (var data = new TcpClient(host, port))
            {
                Command("STOR " + remoteName, '1');
                using (var file = File.OpenRead(localPath))
                using (var stream = data.GetStream())
                    file.CopyTo(stream);
            }
            return Check(ReadReply(), '2');
        }

        string ReadReply() => reader.ReadLine() ?? throw new CodedException(12, "the server closed the connection");

        static string Check(string reply, char ok)
        {
            if (reply.Length == 0 || reply[0] != ok) throw new CodedException(12, "server: " + reply);
            return reply;
        }

        public void Dispose()
        {
            try { writer.WriteLine("QUIT"); ReadReply(); } catch { }
            control.Close();
        }
    }
}
