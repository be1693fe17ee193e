/*
 * A progress snapshot holding transferred and total byte counts, a nullable speed, the time
 * remaining and an integer completion percentage. Each value is stored on its own, so nothing here
 * derives the percentage from the byte counts or limits it to a range.
 */
using System;

namespace JalvaDor.Contracts.Files.Operations
{
	public class FileOperationProgress
	{
		private long _bytesTransferred;
		private long _totalBytes;
		private double? _speed;
		private TimeSpan _timeRemaining;
		private int _completionPercentage;
		public FileOperationProgress()
		{
		}
		public long BytesTransferred
		{
			get { return _bytesTransferred; }
			set { _bytesTransferred = value; }
		}
		public long TotalBytes
		{
			get { return _totalBytes; }
			set { _totalBytes = value; }
		}
		public double? Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}
		public TimeSpan TimeRemaining
		{
			get { return _timeRemaining; }
			set { _timeRemaining = value; }
		}
		public int CompletionPercentage
		{
			get { return _completionPercentage; }
			set { _completionPercentage = value; }
		}
	}
}
