// Stand-in for the editor's undo history: the editing code starts and commits named steps; the model records its changes into the open step; Undo and Redo replay them (the editing status UndoRedoing meanwhile); each change of what can be undone or redone publishes UndoRedoChangedEvent.

using System;
using System.Collections.Generic;

namespace SelleVan.Utilities.UndoRedo
{
    public class History
    {
        private class Step
        {
            public string Name;
            public readonly List<UndoUnit> Changes = new List<UndoUnit>();
            public readonly List<UndoUnit> Before = new List<UndoUnit>();
            public readonly List<UndoUnit> After = new List<UndoUnit>();
        }

        [ThreadStatic]
        private static History _recording;

        private readonly Stack<Step> _undoSteps = new Stack<Step>();
        private readonly Stack<Step> _redoSteps = new Stack<Step>();
        private Step _openStep;
        private int _depth;

        /// <summary>
        /// Adds a model change to the step open in the recording history, if any; outside a step the
        /// change is not undoable.
        /// </summary>
        public static void Record(UndoUnit change)
        {
            if (_recording != null && _recording._openStep != null)
            {
                _recording._openStep.Changes.Add(change);
            }
        }

        /// <summary>
        /// True while a step is being undone or redone.
        /// </summary>
        public bool IsInUndoRedo { get; private set; }

        public bool IsStarted
        {
            get { return _depth > 0; }
        }

        public bool CanUndo
        {
            get { return _undoSteps.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoSteps.Count > 0; }
        }

        public string UndoName
        {
            get { return _undoSteps.Count > 0 ? _undoSteps.Peek().Name : null; }
        }

        public void Start(string name)
        {
            Start(name, (UndoUnit)null, false);
        }

        public void Start(string name, Action onChanged)
        {
            Start(name, onChanged == null ? null : new ActionUndoUnit(onChanged), false);
        }

        public void Start(string name, UndoUnit onChanged)
        {
            Start(name, onChanged, false);
        }

        /// <summary>
        /// Opens a step; a Start inside an open step joins it. The unit runs after the step is
        /// committed, undone or redone; with runBefore it also runs before an undo or redo.
        /// </summary>
        public void Start(string name, UndoUnit onChanged, bool runBefore)
        {
            Start(name, runBefore ? onChanged : null, onChanged, false);
        }

        public void Start(string name, UndoUnit before, UndoUnit after, bool unused)
        {
            if (_depth == 0)
            {
                _openStep = new Step { Name = name };
                _recording = this;
            }
            _depth++;
            if (before != null)
            {
                _openStep.Before.Add(before);
            }
            if (after != null)
            {
                _openStep.After.Add(after);
            }
        }

        /// <summary>
        /// Closes the step opened by the matching Start; the outermost Commit makes it undoable and
        /// clears what could be redone (a step that recorded nothing is dropped), then runs the
        /// step's after-units, the callers' refresh of the change (e.g. a regroup after a relabel).
        /// </summary>
        public void Commit()
        {
            if (_depth == 0)
            {
                throw new InvalidOperationException("Commit without Start.");
            }
            _depth--;
            if (_depth > 0)
            {
                return;
            }
            Step step = _openStep;
            _openStep = null;
            if (_recording == this)
            {
                _recording = null;
            }
            if (step.Changes.Count > 0)
            {
                _undoSteps.Push(step);
                _redoSteps.Clear();
                PublishChanged();
            }
            foreach (UndoUnit unit in step.After)
            {
                unit.Redo();
            }
        }

        /// <summary>
        /// Closes the step opened by the matching Start like Commit, but the outermost one drops the
        /// step: the changes stay made and can't be undone.
        /// </summary>
        public void Flush()
        {
            if (_depth == 0)
            {
                throw new InvalidOperationException("Flush without Start.");
            }
            _depth--;
            if (_depth > 0)
            {
                return;
            }
            _openStep = null;
            if (_recording == this)
            {
                _recording = null;
            }
        }

        public void Undo()
        {
            if (!CanUndo || IsStarted)
            {
                return;
            }
            Step step = _undoSteps.Pop();
            ReplayUndoRedo(step, true);
            _redoSteps.Push(step);
            PublishChanged();
        }

        public void Redo()
        {
            if (!CanRedo || IsStarted)
            {
                return;
            }
            Step step = _redoSteps.Pop();
            ReplayUndoRedo(step, false);
            _undoSteps.Push(step);
            PublishChanged();
        }

        /// <summary>
        /// Takes the last step back for good: it can't be redone.
        /// </summary>
        public void UndoWithoutRedo()
        {
            Undo();
            if (CanRedo)
            {
                _redoSteps.Pop();
            }
        }

        public void Clear()
        {
            _undoSteps.Clear();
            _redoSteps.Clear();
        }

        private static void PublishChanged()
        {
            SelleVan.Editing.EditingSolution.GetEvent<SelleVan.Editing.UndoRedoChangedEvent>().Publish(EventArgs.Empty);
        }

        /// <summary>
        /// Replays the step with the editing status at UndoRedoing, and back to the status before
        /// after it (the timeline refreshes its selection commands on UndoRedoing to Normal).
        /// </summary>
        private void ReplayUndoRedo(Step step, bool undo)
        {
            SelleVan.Editing.EditingStatus status = SelleVan.Editing.EditingSolution.CurrentStatus;
            IsInUndoRedo = true;
            SelleVan.Editing.EditingSolution.Manager.SetEditingStatus(SelleVan.Editing.EditingStatus.UndoRedoing);
            try
            {
                Replay(step, undo);
            }
            finally
            {
                IsInUndoRedo = false;
                SelleVan.Editing.EditingSolution.Manager.SetEditingStatus(status);
            }
        }

        private static void Replay(Step step, bool undo)
        {
            foreach (UndoUnit unit in step.Before)
            {
                if (undo) unit.Undo(); else unit.Redo();
            }
            if (undo)
            {
                for (int i = step.Changes.Count - 1; i >= 0; i--)
                {
                    step.Changes[i].Undo();
                }
            }
            else
            {
                foreach (UndoUnit change in step.Changes)
                {
                    change.Redo();
                }
            }
            foreach (UndoUnit unit in step.After)
            {
                if (undo) unit.Undo(); else unit.Redo();
            }
        }
    }
}
