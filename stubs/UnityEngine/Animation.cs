// Stand-in for UnityEngine's Animator and clips: not Unity's animation system. The table maps a trigger or
// state name to a state and its clip; a state plays its clip once, sending its events as messages, then the
// animator is back in its empty default state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public struct AnimatorStateInfo
    {
        internal string Name;
        public float normalizedTime;

        public bool IsName(string name) => Name == name;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        // the stand-in's table of states: trigger or state name -> state and clip
        public Dictionary<string, (string State, AnimationClip Clip)> States = new Dictionary<string, (string, AnimationClip)>();

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _integers = new Dictionary<int, int>();
        private string _state = "";
        private AnimationClip _clip;
        private float _time;

        public static int StringToHash(string name) => name.GetHashCode();

        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(int id) => _floats.GetValueOrDefault(id);
        public void SetInteger(int id, int value) => _integers[id] = value;
        public int GetInteger(int id) => _integers.GetValueOrDefault(id);

        public void SetTrigger(int id)
        {
            foreach (var entry in States.Where(e => StringToHash(e.Key) == id).ToList()) Enter(entry.Value);
        }

        public void Play(string stateName) => Enter(States[stateName]);

        private void Enter((string State, AnimationClip Clip) state)
        {
            (_state, _clip, _time) = (state.State, state.Clip, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { Name = _state, normalizedTime = _clip ? _time / _clip.length : 0 };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            _clip ? new[] { new AnimatorClipInfo { clip = _clip } } : new AnimatorClipInfo[0];

        // an event is sent once, when the time passes it
        internal void Step()
        {
            if (!_clip) return;
            var (clip, from) = (_clip, _time);
            _time += Time.deltaTime * speed;
            var ended = _time >= clip.length;
            foreach (var animationEvent in clip.events.Where(e => e.time >= from && (ended || e.time < _time)).OrderBy(e => e.time))
            {
                gameObject.SendMessage(animationEvent.functionName);
            }
            if (ended) (_state, _clip) = ("", null);
        }
    }
}
