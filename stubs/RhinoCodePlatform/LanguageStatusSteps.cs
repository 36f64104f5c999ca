// Stand-in for the host application's scripting platform: the steps a language reports while it
// initializes (progress from 0 to 1), a question it waits on, and how initialization ended.
using System;

using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Languages
{
    public sealed partial class LanguageStatus
    {
        public void BeginInit(string message) => SetState(new LanguageInitState(0f, message));

        public void BeginStep(string message, float progress) => SetState(new LanguageInitState(progress, message));

        /// <summary>
        /// Shows the question as the current state and blocks until it is answered.
        /// </summary>
        public T BeginWait<T>(ILanguageWaitState<T> state)
        {
            SetState((LanguageState)state);
            return state.Wait();
        }

        public void EndInit() => SetState(new LanguageReadyState());

        public void EndInit(string message, Diagnostic error) => SetState(new LanguageErrorState(message, error));

        void SetState(LanguageState state)
        {
            CurrentState = state;
            StatusChanged?.Invoke(this, new LanguageStatusChangedEventArgs(state));
        }
    }

    public sealed class LanguageInitState : LanguageState
    {
        public LanguageInitState(float progress, string message) { Progress = progress; Message = message; }
    }

    /// <summary>
    /// Initialization ended without the language becoming ready.
    /// </summary>
    public sealed class LanguageErrorState : LanguageState
    {
        public Diagnostic Error { get; }
        public LanguageErrorState(string message, Diagnostic error) { Progress = 1f; Message = message; Error = error; }
    }
}
