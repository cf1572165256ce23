/*
 * Appends diagnostic text to three files under VWindow.AppDataDir: exception reports,
 * caller-tagged temporary messages and data-flow traces. Each public Log method builds its lines
 * in memory and writes them with one File.AppendAllLines call, which creates the file when it is
 * absent. Every write swallows all exceptions, so logging never breaks the caller and a failed
 * write is simply lost. The nested ExceptionDescriptor turns an exception into its type name plus
 * one readable signature per stack frame for the error report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace pelriLin
{
    /// <summary>
    /// 日志工具类
    /// </summary>
    public class VLoggin
    {
        /// <summary>
        /// Target of Log(Exception), while Log(string) writes to Temp and Log2 writes to LogFileTL,
        /// so each kind of record stays in its own file.
        /// </summary>
        private static readonly string LogFile = Path.Combine(VWindow.AppDataDir, "ErrorLog.txt");
        private static readonly string LogFileTL = Path.Combine(VWindow.AppDataDir, "TlLog.txt");
        private static readonly string Temp = Path.Combine(VWindow.AppDataDir, "Temp.txt");

        /// <summary>
        /// Writes a block framed by Start and End lines that carry the exception's full type name,
        /// so each report can be found by its type when reading the file.
        /// </summary>
        public static void Log(Exception ex)
        {
            try
            {
                var exceptionDescriptor = new ExceptionDescriptor(ex);
                List<string> lines = new List<string>();
                lines.Add("------------------------------" + exceptionDescriptor.TypeName + " Start--------------------------------------");
                lines.Add($"Time:{DateTime.Now}");
                lines.Add("Message:" + ex.Message);
                lines.Add("Info:");
                foreach (var item in exceptionDescriptor.FrameSignature)
                {
                    lines.Add("     " + item);
                }
                lines.Add("StackTrace:");
                // StackTrace is null for an exception that was never thrown, so an empty line is
                // written instead.
                lines.Add(ex.StackTrace ?? "");
                lines.Add("------------------------------" + exceptionDescriptor.TypeName + " End----------------------------------------");
                File.AppendAllLines(LogFile, lines);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 临时日志记录
        /// </summary>
        /// <param name="text"></param>
        public static void Log(string text)
        {
            try
            {
                // Frame 1 is the method that called Log, so the entry is tagged with that method's
                // name rather than Log's.
                StackFrame frame = new StackFrame(1);
                List<string> lines = new List<string>();
                // The o format gives a sortable round-trip timestamp, unlike the culture-dependent
                // time in the exception report.
                lines.Add($"{frame.GetMethod().Name} Time:{DateTime.Now:o}{Environment.NewLine}\t\tMessage:{text}");
                File.AppendAllLines(Temp, lines);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 数据流日志记录
        /// </summary>
        /// <param name="text"></param>
        public static void Log2(string text)
        {
            try
            {
                List<string> lines = new List<string>();
                lines.Add($"Time:{DateTime.Now:o}" + "  Message:" + text);
                File.AppendAllLines(LogFileTL, lines);
            }
            catch (Exception) { }
        }


        [DebuggerDisplay("{" + nameof(TypeName) + ",nq}: {" + nameof(FrameSignature) + "[0],nq}")]
        private class ExceptionDescriptor : IEquatable<ExceptionDescriptor>
        {
            #region Public Properties
            public string TypeName { get; }

            public IReadOnlyList<string> FrameSignature { get; }
            #endregion

            #region Public Constructors

            public ExceptionDescriptor(Exception exception)
            {
                var typeName = exception.GetType().FullName;

                // GetFrames returns null when the trace has no frames, so the empty array leaves
                // FrameSignature empty instead of failing.
                var frameSignature = new StackTrace(exception).GetFrames() ?? new StackFrame[0];
                var methodBases = frameSignature.Select(x => x.GetMethod());
                // Each frame becomes declaring type, method and parameter list: a frame in
                // Foo.Bar.Save(string path, int n) yields Foo.Bar.Save(String path, Int32 n), and
                // a method with no declaring type shows null in its place.
                var frames = methodBases.Select(m =>
                    "" + (m.DeclaringType?.FullName ?? "null") + "."
                    + m.Name + "(" + string.Join(", ",
                        m.GetParameters().Select(p =>
                            p.ParameterType.Name + " " + p.Name))
                    + ")");

                TypeName = typeName;
                FrameSignature = frames.ToList();
            }

            public ExceptionDescriptor(string typeName, IReadOnlyList<string> frameSignature)
            {
                TypeName = typeName;
                FrameSignature = frameSignature;
            }
            #endregion

            #region Public Methods

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // Requires an exact runtime type match, so an instance of a derived type is never
                // equal to a base instance.
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((ExceptionDescriptor)obj);
            }

            public bool Equals(ExceptionDescriptor other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Equal only when the type names match and both frame lists hold the same
                // signatures in the same order.
                return string.Equals(TypeName, other.TypeName) && FrameSignature.SequenceEqual(other.FrameSignature);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((TypeName != null ? StringComparer.InvariantCulture.GetHashCode(TypeName) : 0) * 397) ^ (FrameSignature != null ? FrameSignature.Aggregate(17, (h, s) => h * 31 + (s != null ? s.GetHashCode() : 0)) : 0);
                }
            }

            public static bool operator ==(ExceptionDescriptor left, ExceptionDescriptor right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ExceptionDescriptor left, ExceptionDescriptor right)
            {
                return !Equals(left, right);
            }
            #endregion
        }
    }
}
