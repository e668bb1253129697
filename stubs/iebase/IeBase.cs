// STAND-IN for Expedite Base (iebase.exe). Transfer Manager's Session writes BaseIn.msg in the
// Expedite Base folder and starts <folder>\iebase.exe there (working directory = that folder)
// without waiting. This program reads that BaseIn.msg, sends each file into the Information
// Exchange stand-in (stubs/InfoExchange) through its FTP interface, and writes BaseOut.msg.
//
// Run:      cd <folder> && mono iebase.exe        (arguments are accepted and ignored)
// Reads:    BaseIn.msg in the working directory; iebase.pro in this program's own folder.
//           Both names are looked up without regard to case. Syntax as ExpediteSupport.cs reads
//           it: "#" starts a comment to the end of the line, ";" ends a command, a command is a
//           verb followed by NAME(value) parameters, names in any case.
// BaseIn.msg commands handled (others get RETURN(00004)):
//   send fileid(<path>) account(<ACCT>) userid(<USER>) [class(<CLS>)];
//        -> FTP STOR ACCT.USER.CLS.<file name>   (class empty: ACCT.USER..<file name>)
//   sendedi fileid(<path>) [class(<alias>)];
//        -> FTP CWD edi(<alias>) (no class: CWD edi), then STOR <file name>
//   <path> may use "\" and any letter case; a relative path is taken from the working directory.
// iebase.pro (the mailbox this program logs in as; the password is plain text, ENCRYPT(Y) is
// refused):
//   IDENTIFY IEACCOUNT(ACCT) IEUSERID(USER) IEPASSWORD(secret);
//   SERVER HOST(127.0.0.1) PORT(2121);      # optional line; these are the defaults
// FTP: plain FTP, one connection per command: USER ACCT.USER, PASS, TYPE I, [CWD], PASV, STOR,
// QUIT; the server answers the upload "226 ... MSGID=<id>".
// BaseOut.msg (replaced on each run): one line per BaseIn.msg command, in order,
//   RETURN(00000) <VERB> FILEID(..) [ACCOUNT(..) USERID(..)] CLASS(..) MSGID(<id>);
//   RETURN(nnnnn) <VERB> FILEID(..) [ACCOUNT(..) USERID(..)] CLASS(..) ERRTEXT(<text>);
// or, if nothing could be read (no BaseIn.msg, no usable profile), the single line
//   RETURN(00016) ERRTEXT(<text>);
// Codes: 00000 sent; 00004 command not supported; 00008 bad command or local file missing;
// 00012 refused by the server or the connection failed. Exit code = the highest code.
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
            string workDir = Directory.GetCurrentDirectory();
            string baseOut = FindFile(workDir, "BaseOut.msg") ?? Path.Combine(workDir, "BaseOut.msg");
            var lines = new List<string>();
            int worst = 0;
            try
            {
                string baseIn = FindFile(workDir, "BaseIn.msg") ?? throw new Exception("BaseIn.msg not found in " + workDir);
                string proPath = FindFile(AppDomain.CurrentDomain.BaseDirectory, "iebase.pro")
                    ?? throw new Exception("iebase.pro not found in " + AppDomain.CurrentDomain.BaseDirectory);
                string account = null, user = null, password = "", host = "127.0.0.1";
                int port = 2121;
                foreach (var c in ParseCommands(File.ReadAllText(proPath)))
                {
                    if (c[""] == "IDENTIFY")
                    {
                        if (Get(c, "ENCRYPT").ToUpperInvariant() == "Y") throw new Exception("iebase.pro: encrypted passwords are not supported, use ENCRYPT(N)");
                        account = Get(c, "IEACCOUNT"); user = Get(c, "IEUSERID"); password = Get(c, "IEPASSWORD");
                    }
                    else if (c[""] == "SERVER")
                    {
                        if (Get(c, "HOST") != "") host = Get(c, "HOST");
                        if (Get(c, "PORT") != "") port = int.Parse(Get(c, "PORT"));
                    }
                }
                if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(user)) throw new Exception("iebase.pro: IDENTIFY IEACCOUNT(..) IEUSERID(..) missing");

                foreach (var c in ParseCommands(File.ReadAllText(baseIn)))
                {
                    int code; string result;
                    string echo = c[""] + " FILEID(" + Get(c, "FILEID") + ")"
                        + (c[""] == "SEND" ? " ACCOUNT(" + Get(c, "ACCOUNT") + ") USERID(" + Get(c, "USERID") + ")" : "")
                        + " CLASS(" + Get(c, "CLASS") + ")";
                    try
                    {
                        result = "MSGID(" + Send(c, host, port, account + "." + user, password) + ")";
                        code = 0;
                    }
                    catch (CodedException ex) { code = ex.Code; result = "ERRTEXT(" + Clean(ex.Message) + ")"; }
                    catch (Exception ex) { code = 12; result = "ERRTEXT(" + Clean(ex.Message) + ")"; }
                    if (c[""] != "SEND" && c[""] != "SENDEDI") echo = c[""];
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
            File.WriteAllLines(baseOut, lines);
            foreach (string l in lines) Console.WriteLine(l);
            return worst;
        }

        /// <summary>Sends one BaseIn.msg command; returns the server's message ID.</summary>
        static string Send(Dictionary<string, string> c, string host, int port, string login, string password)
        {
            string verb = c[""];
            if (verb != "SEND" && verb != "SENDEDI") throw new CodedException(4, "command " + verb + " is not supported by this stand-in");
            string fileId = Get(c, "FILEID");
            if (fileId == "") throw new CodedException(8, "FILEID missing");
            string local = ResolvePath(fileId) ?? throw new CodedException(8, "file not found: " + fileId);
            string name = fileId.Substring(fileId.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            string cls = Get(c, "CLASS");
            using (var ftp = new Ftp(host, port, login, password))
            {
                string remote;
                if (verb == "SEND")
                {
                    if (Get(c, "ACCOUNT") == "" || Get(c, "USERID") == "") throw new CodedException(8, "ACCOUNT or USERID missing");
                    remote = Get(c, "ACCOUNT") + "." + Get(c, "USERID") + "." + cls + "." + name;
                }
                else
                {
                    ftp.Command(cls == "" ? "CWD edi" : "CWD edi(" + cls + ")", '2');
                    remote = name;
                }
                string reply = ftp.Store(remote, local);
                Match m = Regex.Match(reply, @"MSGID=(\S+)");
                return m.Success ? m.Groups[1].Value : "";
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

        /// <summary>Finds a file in a folder by name without regard to case.</summary>
        static string FindFile(string dir, string name)
        {
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Resolves a path written with "\" and in any letter case to an existing file.</summary>
        static string ResolvePath(string path)
        {
            string p = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(p)) p = Path.Combine(Directory.GetCurrentDirectory(), p);
            if (File.Exists(p)) return p;
            string current = Path.GetPathRoot(p);
            foreach (string part in p.Substring(current.Length).Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(current)) return null;
                string next = Directory.GetFileSystemEntries(current).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                current = next;
            }
            return File.Exists(current) ? current : null;
        }
    }

    class CodedException : Exception
    {
        public readonly int Code;
        public CodedException(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>A minimal passive-mode FTP client: login, TYPE I, commands, STOR.</summary>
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
            if (Command("USER " + user, '2', '3').StartsWith("3")) Command("PASS " + password, '2');
            Command("TYPE I", '2');
        }

        /// <summary>Sends a command and returns the reply, which must start with one of the digits.</summary>
        public string Command(string line, params char[] ok)
        {
            writer.WriteLine(line);
            return Check(ReadReply(), ok);
        }

        /// <summary>Uploads a local file under the remote name; returns the final (226) reply.</summary>
        public string Store(string remoteName, string localPath)
        {
            Match m = Regex.Match(Command("PASV", '2'), @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
            if (!m.Success) throw new CodedException(12, "no address in the PASV reply");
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

        string ReadReply()
        {
            string line = reader.ReadLine() ?? throw new CodedException(12, "the server closed the connection");
            string all = line;
            if (line.Length > 3 && line[3] == '-')
            {
                string end = line.Substring(0, 3) + " ";
                do
                {
                    line = reader.ReadLine() ?? throw new CodedException(12, "the server closed the connection");
                    all += " " + line;
                } while (!line.StartsWith(end));
            }
            return all;
        }

        static string Check(string reply, params char[] ok)
        {
            if (reply.Length == 0 || Array.IndexOf(ok, reply[0]) < 0) throw new CodedException(12, "server: " + reply);
            return reply;
        }

        public void Dispose()
        {
            try { writer.WriteLine("QUIT"); ReadReply(); } catch { }
            control.Close();
        }
    }
}
