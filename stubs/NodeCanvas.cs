// Stand-in for NodeCanvas and ParadoxNotion that src/ calls: not NodeCanvas; no graphs, blackboards or
// editor. Run() runs an ActionTask as a tree node would; EndDialogue() ends a dialogue.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2
    }

    public class BBParameter<T>
    {
        public T value;

        public static implicit operator BBParameter<T>(T value) => new BBParameter<T> { value = value };
    }

    public abstract class ActionTask
    {
        private bool _initialized, _running;
        private string _initError;
        private Status _status;

        protected virtual string OnInit() => null;
        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }

        protected void EndAction(bool success)
        {
            if (!_running) return;
            _running = false;
            _status = success ? Status.Success : Status.Failure;
            OnStop();
        }

        // the stand-in's run of the task as a node: OnInit once, OnExecute when it starts, OnUpdate while it runs
        public Status Run()
        {
            if (!_initialized)
            {
                _initialized = true;
                _initError = OnInit();
            }
            if (_initError != null) return Status.Failure;
            _status = Status.Running;
            if (_running) OnUpdate();
            else
            {
                _running = true;
                OnExecute();
            }
            return _status;
        }
    }
}

namespace NodeCanvas.BehaviourTrees
{
    // its graph is an asset: not written
    public class BehaviourTreeOwner : MonoBehaviour
    {
    }
}

namespace NodeCanvas.DialogueTrees
{
    public class DialogueTreeController : MonoBehaviour
    {
        private Action<bool> _callback;
        public bool isRunning { get; private set; }

        public void StartDialogue(Action<bool> callback)
        {
            isRunning = true;
            _callback = callback;
        }

        // the stand-in's end of the dialogue, with its success
        public void EndDialogue(bool success)
        {
            isRunning = false;
            _callback?.Invoke(success);
        }
    }
}

namespace ParadoxNotion.Design
{
    public sealed class BlackboardOnlyAttribute : Attribute
    {
    }
}
