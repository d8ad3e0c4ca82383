// Stand-in for Unity's AudioMixer (UnityEngine.Audio): named exposed parameters in decibels.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>The mixer asset's side: exposes a parameter with its value in decibels.</summary>
        public void ExposeParameter(string name, float decibels) => exposed[name] = decibels;

        /// <summary>True only for an exposed parameter.</summary>
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }
    }
}
