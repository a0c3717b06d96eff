/*
 * Plain stand-in for the Master Audio sound package. There is no sound device here: each call writes one line
 * naming the sound and where it plays (Debug.Log, to standard error).
 */
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class AudioEventGroup
    {
    }

    public static class MasterAudio
    {
        public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans)
        {
            Debug.Log("Sound " + sType + " follows " + sourceTrans.name + " at " + sourceTrans.position);
        }

        public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float pitch = 1f)
        {
            Debug.Log("Sound " + sType + " at " + sourceTrans.name + " " + sourceTrans.position + " volume " + volumePercentage + " pitch " + pitch);
        }
    }
}
