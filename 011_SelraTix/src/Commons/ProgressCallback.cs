using System;
using System.Threading;

namespace SelraTix.Commons
{
    /// <summary>
    /// Reports the progress of a long operation: each change of the message or of the progress
    /// calls the callback given at construction. Also carries the cancellation of the operation.
    /// </summary>
    public class ProgressCallback
    {
        public enum MessageSeverity
        {
            Information,
            Info = Information
        }

        /// <summary>
        /// A callback that reports to nobody.
        /// </summary>
        public static ProgressCallback Empty => new ProgressCallback(_ => { });

        private readonly Action<ProgressCallback> _onChange;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private int _total;
        private int _processed;

        public ProgressCallback(Action<ProgressCallback> onChange, MessageSeverity severity = MessageSeverity.Information)
        {
            _onChange = onChange;
            Severity = severity;
        }

        public MessageSeverity Severity { get; }

        public string Message { get; private set; }

        /// <summary>
        /// Done share, from 0 to 1.
        /// </summary>
        public double Progress { get; protected set; }

        public bool IsIndeterminate { get; private set; }

        public CancellationToken CancellationToken => _cancellation.Token;

        public void SetMessage(string message)
        {
            Message = message;
            OnChange();
        }

        public void AsIndeterminate(bool isIndeterminate)
        {
            IsIndeterminate = isIndeterminate;
            OnChange();
        }

        /// <summary>
        /// Adds work items to the total that <see cref="AddProcessed"/> counts towards.
        /// </summary>
        public void AddTotal(int count)
        {
            _total += count;
            UpdateProgress();
        }

        public void AddProcessed()
        {
            _processed++;
            UpdateProgress();
        }

        /// <summary>
        /// Requests the cancellation of the operation and shows the message.
        /// </summary>
        public void Cancel(string message)
        {
            _cancellation.Cancel();
            SetMessage(message);
        }

        protected void OnChange()
        {
            _onChange?.Invoke(this);
        }

        private void UpdateProgress()
        {
            Progress = _total == 0 ? 0 : Math.Min(1, (double)_processed / _total);
            OnChange();
        }
    }
}
