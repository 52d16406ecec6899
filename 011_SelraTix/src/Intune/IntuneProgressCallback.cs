using SelraTix.Commons;
using System;

namespace SelraTix.Intune
{
    /// <summary>
    /// Progress of an .intunewin job, told in stages: "Decoding" and "Extracting" report Progress,
    /// the others only a Message.
    /// </summary>
    public class IntuneProgressCallback : ProgressCallback
    {
        public IntuneProgressCallback(Action<ProgressCallback> onChange) : base(onChange)
        {
        }

        public Stage CurrentStage { get; private set; }

        public void SetStage(string name, string message)
        {
            CurrentStage = new Stage(name);
            Progress = 0;
            SetMessage(message);
        }

        public void SetProgress(double progress)
        {
            Progress = progress;
            OnChange();
        }

        public class Stage
        {
            public Stage(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}
