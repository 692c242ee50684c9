/*
 * Wraps one memory stream with a UTF-8 binary writer and reader, so values can be written and
 * later read back and compared through LogAssertValue. The text form is the whole stream content
 * encoded as Base64. The string constructor decodes that text back into a stream to read from.
 */
using System;
using System.IO;
using System.Text;

namespace GarnoVik.Replay {

    // read back in the same order to check a replayed battle against the recorded one
    public class TMemoryStream {

        private MemoryStream _stream;
        private BinaryWriter _writer;
        private BinaryReader _reader;

        public TMemoryStream()
            : this(new MemoryStream()) {

        }

        public TMemoryStream(string data)
            : this(new MemoryStream(Convert.FromBase64String(data))) {

        }

        /// <summary>
        /// The writer and reader share this stream, so they also share its position: reads and
        /// writes on one instance move the same cursor.
        /// </summary>
        private TMemoryStream(MemoryStream stream) {
            _stream = stream;
            _writer = new BinaryWriter(_stream, Encoding.UTF8);
            _reader = new BinaryReader(_stream, Encoding.UTF8);
        }

        public void WriteInt(int value) {
            _writer.Write(value);
        }

        public void WriteString(string value) {
            // Null is written as empty because the string LogAssertValue also maps null to empty,
            // so the two compare equal.
            _writer.Write(value ?? string.Empty);
        }

        public void LogAssertValue(int value, string label, StringBuilder sb) {
            logAssert(_reader.ReadInt32().ToString(), value.ToString(), label, sb);
        }

        public void LogAssertValue(string value, string label, StringBuilder sb) {
            logAssert(_reader.ReadString(), value ?? string.Empty, label, sb);
        }

        /// <summary>
        /// Appends one line "label: value" to sb, adding " != recorded X" on a mismatch. The assert
        /// fails with the same text only when the values differ. Example: recorded "5" and value 7
        /// give "hp: 7 != recorded 5".
        /// </summary>
        private void logAssert(string recorded, string value, string label, StringBuilder sb) {
            bool equal = recorded == value;
            sb.Append(label).Append(": ").Append(value);
            if (!equal)
                sb.Append(" != recorded ").Append(recorded);
            sb.AppendLine();
            DebugUtils.Assert(equal, label + ": " + value + " != recorded " + recorded);
        }

        /// <summary>
        /// ToArray returns the full content whatever the current read position is.
        /// </summary>
        public override string ToString() {
            return Convert.ToBase64String(_stream.ToArray());
        }
    }
}
