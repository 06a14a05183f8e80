/*
 * Drives the character's clips in two modes: normal playback of a whole clip, and step playback
 * that starts at a step's start frame, pauses when the model reports the step's end, and waits for
 * the step UI before playing the next step. Clip settings such as speed, step speed, frame count
 * and step start frames come from the animation JSON, matched by id. The model's AnimationEvent
 * callbacks, wired in Awake, move the flow between modes. PlayInNormal must run first for a clip,
 * because step playback, Pause and Continue read curClip from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationControler : MonoBehaviour {
    public Transform focus;

    private Animation ani;

    /// <summary>
    /// Clip names cached on first lookup, in the order the Animation component enumerates its
    /// states.
    /// </summary>
    private List<string> clipNames;

    private AnimationState curClip;

    private int curClipId;

    /// <summary>
    /// Speed that Continue restores; SetAnimationFast changes it too.
    /// </summary>
    private float curSpeed = 1;

    private float pauseTime;

    private bool isStepType = false;

    private int curStep;

    /// <summary>
    /// Step plays per step; with 1, each step plays once and then pauses.
    /// </summary>
    private int loopTimes = 1;

    private int curLoopTimes = 0;

    void Awake()
    {
        AnimationEvent evt = transform.Find("Model").GetComponent<AnimationEvent>();

        evt.stepEndCallback = (int step) =>
        {
            OnStepEnd(step);
        };

        evt.animationEndCallback = () =>
        {
            OnAnimationEnd();
        };

        clipNames = new List<string>();
        ani = transform.Find("Model").GetComponent<Animation>();

        // Once stops the clip at its end instead of looping.
        ani.wrapMode = WrapMode.Once;
    }

    /// <summary>
    /// Step playback. Start time is startFrame * clipLength / frames; for example, frames 120,
    /// start 30 and length 4 s give 1 s. The length comes from curClip, so PlayInNormal must have
    /// run first.
    /// </summary>
    public void PlayInStep(int clipId,int step)
    {
        JSONObject data = GetClipDataByClipId(clipId);

        int frames = (int)data["frames"].n;
        float stepSpeed = data["stepSpeed"].n;

        int curFrames = (int)data["steps"][step]["start"].n;

        float time = (curFrames * ani[curClip.name].length) / frames;

        ani[GetClipByIndex(clipId)].speed = stepSpeed;

        ani[GetClipByIndex(clipId)].time = time;

        ani.Play(GetClipByIndex(clipId));

        // OnStepEnd compares this count with loopTimes to decide whether to replay the step.
        curLoopTimes++;

        isStepType = true;
    }

    /// <summary>
    /// Plays the whole clip from time 0 at its "speed", records it as current, resets to step 0 and
    /// resets the play UI and camera. playUIScript must be set before this call.
    /// </summary>
    public void PlayInNormal(int clipId)
    { 
        isStepType = false;

        JSONObject data = GetClipDataByClipId(clipId);

        ani[ClipIndexToName(clipId)].time = 0;

        float speed = data["speed"].n;
        ani[ClipIndexToName(clipId)].speed = speed;

        ani.Play(ClipIndexToName(clipId));
        curClip = ani[ClipIndexToName(clipId)];
        curClipId = clipId;
        curStep = 0;
        curSpeed = speed;

        AppController.Instance.GetPlayUIScript().SetBtnReplayVisible(false);
        AppController.Instance.GetPlayUIScript().SetChangeSpeedFast(false);

        AppController.Instance.GetCameraControler().StopCameraRotateAroundTargetSmoothly();

        AppController.Instance.GetPlayUIScript().ShowPlayUIOrNot(true);
    }

    public void Stop()
    {
        // Resets the pause position so a later Continue starts from 0.
        pauseTime = 0;
        curSpeed = 0;
        ani.Rewind();
    }

    public void Pause()
    {
        // Pause keeps the time because Animation.Stop does not keep it.
        pauseTime = ani[curClip.name].time;

        ani.Stop();
    }

    public void Continue()
    { 
        ani[curClip.name].time = pauseTime;
        ani[curClip.name].speed = curSpeed;

        ani.Play(curClip.name);
    }

    public int GetClipsCount()
    {
        return ani.GetClipCount();
    }

    /// <summary>
    /// True selects the JSON "speed", false selects "stepSpeed". curSpeed is stored so Continue
    /// keeps the choice. Nothing happens before any clip has played.
    /// </summary>
    public void SetAnimationFast(bool isFast)
    {
        if (curClip != null)
        {
            JSONObject data = GetClipDataByClipId(curClipId);

            float speed = data["speed"].n;
            float stepSpeed = data["stepSpeed"].n;

            if (isFast)
            {
                ani[curClip.name].speed = speed;
                curSpeed = speed;
            }
            else
            {
                ani[curClip.name].speed = stepSpeed;
                curSpeed = stepSpeed;
            }
        }      
    }

    /// <summary>
    /// Linear search of "animitions" by "id"; returns null when no entry matches.
    /// </summary>
    private JSONObject GetClipDataByClipId(int clipId)
    {
        JSONObject data = AppController.Instance.GetAnimationData();

        List<JSONObject> subData = data["animitions"].list;

        JSONObject curData = null;

        for (int i = 0;i< subData.Count; i++)
        {
            if(subData[i]["id"].n == clipId)
            {
                curData = subData[i];
                break;
            }
        }

        return curData;
    }

    private string ClipIndexToName(int index)
    {
        return GetClipByIndex(index);
    }

    /// <summary>
    /// Index is 1-based: with 3 clips, index 3 gives clipNames[2] and index 4 gives null.
    /// </summary>
    private string GetClipByIndex(int index)
    {
        if (clipNames.Count <= 0)
        {
            foreach (AnimationState state in ani)
            {
                clipNames.Add(state.clip.name);
            }
        }

        if (clipNames.Count > (index - 1))
        {
            return clipNames[index - 1];
        }

        return null;
    }

    /// <summary>
    /// With loopTimes 1, a step end arrives when curLoopTimes is 1, so the else branch runs. It
    /// restores normal speed, freezes the pose, moves to the next step, and either finishes or
    /// shows the next step's number.
    /// </summary>
    private void OnStepEnd(int step)
    {
        if (isStepType)
        {
            if (curLoopTimes < loopTimes)
            {
                // On the last repeat the speed is set back to stepSpeed.
                if (curLoopTimes == (loopTimes - 1))
                {
                    JSONObject data = GetClipDataByClipId(curClipId);
                    float stepSpeed = data["stepSpeed"].n;
                    ani[ClipIndexToName(curClipId)].speed = stepSpeed;
                }

                PlayInStep(curClipId, curStep);
            }
            else
            {
                JSONObject data = GetClipDataByClipId(curClipId);

                int loopSteps = data["steps"].list.Count;
                float speed = data["speed"].n;
              
                ani[ClipIndexToName(curClipId)].speed = speed;

                Pause();

                curStep++;
                curLoopTimes = 0;

                // Past the last step: leave step mode, show replay and orbit the camera.
                if (curStep > (loopSteps - 1))
                {
                    curStep = 0;
                    isStepType = false;
                    AppController.Instance.GetPlayUIScript().SetBtnReplayVisible(true);

                    AppController.Instance.GetCameraControler().StartCameraRotateAroundTargetSmoothly(4);
                    AppController.Instance.GetPlayUIScript().ShowPausAndChangeSpeedBtnOrNot(false);

                }
                else
                {
                    AppController.Instance.GetCameraControler().StartCameraRotateAroundTargetSmoothly(4);

                    // The UI shows a 1-based step number; its callback plays the step and stops
                    // the orbit.
                    AppController.Instance.ShowActionStepUI(curStep+1, () =>
                    {
                        PlayInStep(curClipId, curStep);
                        AppController.Instance.GetCameraControler().StopCameraRotateAroundTargetSmoothly();
                    });
                }
            }       
        }
    }

    /// <summary>
    /// Runs only after normal playback. It shows the replay prompt and then step 1's intro; that
    /// callback begins step playback at curStep, which PlayInNormal set to 0.
    /// </summary>
    private void OnAnimationEnd()
    {
        if (!isStepType)
        {
            JSONObject data = GetClipDataByClipId(curClipId);
            float stepSpeed = data["stepSpeed"].n;
            ani[ClipIndexToName(curClipId)].speed = stepSpeed;

            AppController.Instance.GetPlayUIScript().ShowPausAndChangeSpeedBtnOrNot(false);

            AppController.Instance.GetCameraControler().StartCameraRotateAroundTargetSmoothly(4);

            AppController.Instance.ShowReplayUI(()=> {

                AppController.Instance.ShowActionStepUI(curStep+1, () =>
                {
                    PlayInStep(curClipId, curStep);
                    AppController.Instance.GetCameraControler().StopCameraRotateAroundTargetSmoothly();
                });

            });
        }
    }
}
