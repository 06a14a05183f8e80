/*
 * Passes calls from animation events on the model to optional delegates; each handler does nothing
 * when its delegate is unset. AnimationControler sets only the step-end and animation-end
 * delegates.
 */
using System;
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    public Action<int> stepBeginCallback;

    public Action<int> stepEndCallback;

    public Action animationBeginCallback;

    public Action animationEndCallback;

    public void OnStepsBegin(int step)
    {
        if(stepBeginCallback!=null)
            stepBeginCallback(step);
    }


    /// <summary>
    /// The step number is passed through unchanged.
    /// </summary>
    public void OnstepsEnd(int step)
    {
        if (stepEndCallback != null)
            stepEndCallback(step);
    }

    public void OnAnimationBegin()
    {
        if (animationBeginCallback != null)
            animationBeginCallback();
    }

    public void OnAnimationEnd()
    {
        if (animationEndCallback != null)
            animationEndCallback();
    }
}
