// Stand-in for Unity's Animator: no state machine, no clips. Each layer holds the state the host
// plays, whose normalizedTime grows by deltaTime (a 1 s clip); parameters are stored and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string stateName) => name == stateName;
    }

    public class Animator : Behaviour
    {
        Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<string, float> parameters = new Dictionary<string, float>();
        Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();

        public bool applyRootMotion;

        /// <summary>For the host: puts the layer in the state, at the given point of its clip.</summary>
        public void Play(string stateName, int layer = 0, float normalizedTime = 0) =>
            layers[layer] = new AnimatorStateInfo { name = stateName, normalizedTime = normalizedTime };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            layers.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : new AnimatorStateInfo { name = "" };

        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out float value) && value != 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out float value) ? value : 0;
        /// <summary>A trigger is a bool that stays set: nothing here consumes it.</summary>
        public void SetTrigger(string name) => SetBool(name, true);

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions.TryGetValue(goal, out Vector3 p) ? p : Vector3.zero;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikWeights[goal] = value;
        public float GetIKPositionWeight(AvatarIKGoal goal) => ikWeights.TryGetValue(goal, out float w) ? w : 0;

        /// <summary>Re-enabled, every layer starts its clip again.</summary>
        internal override void OnLive()
        {
            foreach (int layer in new List<int>(layers.Keys)) Play(layers[layer].name, layer, 0);
        }

        internal void Advance()
        {
            foreach (int layer in new List<int>(layers.Keys))
            {
                AnimatorStateInfo info = layers[layer];
                info.normalizedTime += Time.deltaTime;
                layers[layer] = info;
            }
            // OnAnimatorMove takes no argument; OnAnimatorIK gets the layer, 0.
            foreach (string message in new[] { "OnAnimatorMove", "OnAnimatorIK" })
            {
                foreach (MonoBehaviour b in gameObject.components.FindAll(c => c is MonoBehaviour))
                {
                    if (b.live) Engine.Send(b, message, 0);
                }
            }
        }
    }
}
