/*
 * Fades a full-screen black overlay clip on the UI stage. Awake creates the clip and sizes it past
 * the screen. StartFade records the start alpha and time and computes an end time scaled by how
 * far the alpha must travel. LateUpdate re-attaches the overlay if the stage instance changes,
 * then interpolates alpha in real time. When the fade ends, the alpha snaps to its target, the
 * overlay hides if transparent, and the stored callback runs. FadeIn drives the alpha to 0 and
 * FadeOut drives it to 1.
 */
using System;
using UnityEngine;
using pumpkin.display;

public class UIFader : MonoBehaviour
{
    public enum FadeType
    {
        FadeIn, FadeOut
    }

    public class FadeMessage
    {
        protected FadeType type;
        protected float duration;
        protected Action callback;

        public FadeMessage( FadeType _type, float _duration, Action _callback = null )
        {
            type = _type;
            duration = _duration;
            callback = _callback;
        }

        public FadeType Type { get { return type; } }
        public float Duration { get { return duration; } }
        public Action Callback { get { return callback; } }
    }

    
    protected Stage stage;
    protected MovieClip fadeOverlay;
    protected float fadeStartTime;
    /// <summary>
    /// A negative fadeEndTime means no fade is running.
    /// </summary>
    protected float fadeEndTime = -1.0f;
    protected float fadeStartValue;
    protected float fadeEndValue;
    protected Action fadeCompleted;

    void Awake()
    {
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        fadeOverlay = new MovieClip("Flash/Utils.swf:mcBlackFadeSpriteClass");
        fadeOverlay.visible = true;

        // Increase overlay size by 50%
        float stageRealWidth = Screen.width / stage.scaleX;
        float stageRealHeight = Screen.height / stage.scaleY;

        // Example: a 1280-pixel screen at stage scale 2 is 640 units wide. With a 100-unit-wide
        // clip, scaleX becomes 9.6, covering 960 units.
        fadeOverlay.scaleX = (stageRealWidth*1.5f) / fadeOverlay.width;
        fadeOverlay.scaleY = (stageRealHeight*1.5f) / fadeOverlay.height;

        stage.addChild(fadeOverlay);

    }

    void LateUpdate()
    {
        if( stage != MovieClipOverlayCameraBehaviour.instance.stage )
        {
            stage = MovieClipOverlayCameraBehaviour.instance.stage;
            // A replaced stage would otherwise lose the overlay, so it is added again.
            stage.addChild( fadeOverlay );
        }

        UpdateFade();
    }

    protected void UpdateFade()
    {
        if( fadeEndTime > 0 )
        {
            if( fadeEndTime > fadeStartTime ) 
            {
                float currentTime = Time.realtimeSinceStartup;
                // Linear blend in real time, unaffected by timeScale. Halfway through a fade from
                // 1 to 0, the alpha is 0.5.
                float normalizedTime = Mathf.Clamp01( (currentTime-fadeStartTime) / (fadeEndTime-fadeStartTime) );
                float eaze = 1.0f - normalizedTime;
                fadeOverlay.alpha = fadeStartValue*eaze + fadeEndValue*normalizedTime;

                if( currentTime > fadeEndTime )
                {
                    fadeOverlay.alpha = fadeEndValue;
                    fadeEndTime = -1.0f;

                    if( fadeEndValue < 0.01 ) fadeOverlay.visible = false;
                    if( fadeCompleted != null ) fadeCompleted();
                }
            }
            else
            {
                // A zero-length fade, as when the alpha already equals the target, jumps straight
                // to the end and still fires the callback.
                fadeOverlay.alpha = fadeEndValue;
                fadeEndTime = -1.0f;

                if( fadeEndValue < 0.01 ) fadeOverlay.visible = false;
                if( fadeCompleted != null ) fadeCompleted();
            }
        }
    }

    void StartFade( FadeMessage message )
    {

        if( fadeOverlay == null ) return;

        if( !fadeOverlay.visible ) fadeOverlay.visible = true;

        fadeStartTime = Time.realtimeSinceStartup;
        fadeStartValue = fadeOverlay.alpha;

        switch( message.Type )
        {
            case UIFader.FadeType.FadeIn:
                fadeEndValue = 0.0f;
                // Duration is scaled by the distance still to cover. Fading in from alpha 0.5 with
                // Duration 2 takes 1 second.
                fadeEndTime = fadeStartTime + message.Duration * (fadeStartValue-fadeEndValue);
                break;

            case UIFader.FadeType.FadeOut:
                fadeEndValue = 1.0f;
                fadeEndTime = fadeStartTime + message.Duration * (fadeEndValue-fadeStartValue);
                break;
        }

        fadeCompleted = message.Callback;
    }

   

}
