/*
 * Exposes a .NET Stream to COM callers through IStream. Reads and seeks are forwarded to the
 * wrapped stream, and the byte count or new position is written back through the caller's pointer.
 * Stat reports only the size and last-write time that were set on the wrapper's properties
 * beforehand. It does not query the stream for them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace JalvaDor.UI.Windows.Utilities.Data {
    public class IStreamWrapper : IStream {
        private System.IO.Stream _stream;
        private FILETIME? _statLastWriteTime;
        private long? _statSize;

        public IStreamWrapper(
            System.IO.Stream stream) {

            if (stream == null)
                throw new ArgumentNullException(StringTable.GetString(-1561580575), StringTable.GetString(-1561580556));

            _stream = stream;
        }
        
        public void Clone(out IStream ppstm) {
            ppstm = null;
        }

        public void Commit(int grfCommitFlags) {

        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) {

        }

        public void LockRegion(long libOffset, long cb, int dwLockType) {

        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead) {
            // The count goes back only through pcbRead, which COM callers may pass as a null
            // pointer when they don't need it.
            int bytesRead = _stream.Read(pv, 0, cb);

            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt32(pcbRead, bytesRead);
        }

        public void Revert() {

        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) {
            // The COM seek origins set, current and end (0, 1, 2) have the same values as
            // SeekOrigin Begin, Current and End, so the cast maps them directly.
            long newPosition = _stream.Seek(dlibMove, (System.IO.SeekOrigin)dwOrigin);

            if (plibNewPosition != IntPtr.Zero)
                Marshal.WriteInt64(plibNewPosition, newPosition);
        }

        public void SetSize(long libNewSize) {

        }

        public FILETIME? StatLastWriteTime {
            get { return _statLastWriteTime; }
            set { _statLastWriteTime = value; }
        }

        public long? StatSize {
            get { return _statSize; }
            set { _statSize = value; }
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag) {
            // Any field whose property is unset stays at its default value.
            pstatstg = new STATSTG();

            if (StatLastWriteTime.HasValue)
                pstatstg.mtime = StatLastWriteTime.Value;

            if (StatSize.HasValue)
                pstatstg.cbSize = StatSize.Value;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType) {

        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) {

        }
    }
}
