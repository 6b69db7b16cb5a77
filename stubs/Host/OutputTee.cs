// Stand-in for the phone's screen log: everything written to Console (toasts, alerts, popups, the app's own
// prints) is kept in a buffer the driver hands out.
using System.IO;
using System.Text;

namespace Host
{
    public sealed class OutputTee : TextWriter
    {
        readonly StringBuilder _buffer = new StringBuilder();
        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            lock (_buffer)
            {
                _buffer.Append(value);
            }
        }

        public override void Write(string value)
        {
            lock (_buffer)
            {
                _buffer.Append(value);
            }
        }

        /// <summary>What was written since the last call, and clears it.</summary>
        public string Take()
        {
            lock (_buffer)
            {
                var s = _buffer.ToString();
                _buffer.Clear();
                return s;
            }
        }
    }
}
