/*
 * Drives the animated popup shown when an unlock is reached. Link gathers the references it needs:
 * the multiplier label, the clip panel, the particle systems, the background fade and the
 * once-style tweens. It also points every TweenUIPanel at the clip panel. DisplayUnlock fills the
 * label, plays a sound chosen by the unlock type, and starts the particles, the fade and each
 * stored tween. All of those tweens share one counter, and the finished callback fires when the
 * last tween completes. Update deactivates the object once every stored tween and the fade have
 * stopped, unless m_debug is set.
 */
using UnityEngine;
using System.Collections.Generic;
using GameUtils;

public class UnlockRewardDisplay : ProgressGameBase
{
    public delegate void OnFinished();

    public bool m_hidden = true;
    public List<UITweener> m_tweens =  new List<UITweener>();
    public UILabel m_bonusMultiplier = null;
    public UILabel m_mineTitle = null;
    public UIPanel m_clipPanel;
    public ProgressController.UnlockDisplayData m_unlockToDisplay;
    public ParticleSystem[] m_particleSystems;
    public bool m_debug;
    public TweenAlpha m_bkgFade;
    public OnFinished m_onFinishedCallback;

    /// <summary>
    /// This is the number of started tweens whose finish handler hasn't run yet. Each DisplayUnlock
    /// or DebugPlay resets it to zero and raises it once per non-null stored tween.
    /// </summary>
    private int m_tweenFinished = 0;

    [ContextMenu("Link")]
    public override void Link()
    {
        // UnlockRewardDisplay Specific
        m_bonusMultiplier = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Value", false, true);

        // Minesweeper (DUO) has a different name    
        if (m_bonusMultiplier == null)
        {
            // Each fallback lookup runs only when the previous name found no label.
            m_bonusMultiplier = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Profit_Value", false, true);
        }

        if (m_bonusMultiplier == null)
        {
            m_bonusMultiplier = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label DouProfit_Value", false, true);
        }

        m_mineTitle = GameUtils.JALDALIXUtil.FindGameObject<UILabel>(gameObject, "Label Mine Title", false, true);
        m_clipPanel = GetComponent<UIPanel>();
        m_particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);

        var unlockReward = GameUtils.JALDALIXUtil.FindParent(gameObject, go => go.name == "UnlockReward");

        m_bkgFade = gameObject.GetComponent<TweenAlpha>();
        m_tweens.Clear();

        // Passing true includes inactive children, so tweens on hidden objects are collected as
        // well.
        var tweens = gameObject.transform.GetComponentsInChildren<UITweener>(true);
        // In
        foreach(var t in tweens)
        {
            // Only Once-style tweens are stored. Tweens of other styles are neither counted toward
            // the finish callback nor waited on by Update.
            if(t.style == UITweener.Style.Once)
            {
                m_tweens.Add(t);
            }
        }


        // Out
        foreach(var t in tweens)
        {
            if(t == null)
            {
                continue;
            }

            // Matching is done by type name. Each matching tween's panel list is replaced with a
            // single-entry array that holds this object's UIPanel.
            if(t.GetType().Name == typeof(TweenUIPanel).Name)
            {
                var ui = t as TweenUIPanel;
                ui.m_panels = new UIPanel[1];
                ui.m_panels[0] = m_clipPanel;
            }
        }
    }

    public void DisplayUnlock(ProgressController.UnlockDisplayData unlock)
    {
        gameObject.SetActive(true);
        // The "0" format rounds to a whole number, so a multiplier of 2.6 shows as "3".
        m_bonusMultiplier.text = unlock.m_multiplier.ToString("0");

        // Counts the tweens still playing; the finished callback runs when the last one is done.
        m_tweenFinished = 0;

        // The callback is kept in a field because the tween handlers read it when they fire, not
        // when they are set up.
        m_onFinishedCallback = unlock.m_onFinished;

        // Type 1 and type 0 each pick their own sound, and any other value plays the third one.
        if (unlock.m_type == 1)
        {
            Locator.Instance.Locate<SoundController>().PlaySound("UnlockProfit");
        }
        else if (unlock.m_type == 0)
        {
            Locator.Instance.Locate<SoundController>().PlaySound("UnlockSpeed");
        }
        else
        {
            Locator.Instance.Locate<SoundController>().PlaySound("UnlockDuo");
        }

        // Start playing the Particles
        foreach(var ps in m_particleSystems)
        {
            ps.Play(true);
        }

        m_bkgFade.gameObject.SetActive(true);
        m_bkgFade.ResetToBeginning();
        // The fade's own handlers are cleared and no counted handler is added to it. Update still
        // waits for the fade to disable itself before hiding the popup.
        m_bkgFade.onFinished.Clear();
        m_bkgFade.PlayForward();

        foreach(var t in m_tweens)
        {
            if(t == null)
            {
                continue;
            }
            // With three non-null tweens the counter reaches 3. The third handler to fire brings
            // it to 0 and calls the callback exactly once.
            m_tweenFinished++;
            t.enabled = true;

            t.ResetToBeginning();
            // Every once-style tween gets the same handler, which counts it off, so the finished
            // callback runs once per popup.
            t.SetOnFinished(new EventDelegate(
                delegate()
                {
                    if(--m_tweenFinished == 0 && m_onFinishedCallback != null)
                    {
                        m_onFinishedCallback();
                    }
                }
            ));
            t.PlayForward();
        }
    }

    /// <summary>
    /// This replays the particles, fade and tweens without setting the label, the sound or a new
    /// callback. A callback stored by an earlier DisplayUnlock still runs when this counter reaches
    /// zero.
    /// </summary>
    public void DebugPlay()
    {
        gameObject.SetActive(true);

        m_tweenFinished = 0;

        // Start playing the Particles
        foreach(var ps in m_particleSystems)
        {
            ps.Play(true);
        }

        m_bkgFade.gameObject.SetActive(true);
        m_bkgFade.ResetToBeginning();
        m_bkgFade.PlayForward();

        foreach(var t in m_tweens)
        {
            if(t == null)
            {
                continue;
            }
            // Counts tweens started here; each finished tween counts itself off.
            m_tweenFinished++;
            t.enabled = true;

            t.ResetToBeginning();
            t.PlayForward();

            t.SetOnFinished(new EventDelegate(
                delegate()
                {
                    if(--m_tweenFinished == 0 && m_onFinishedCallback != null)
                    {
                        m_onFinishedCallback();
                    }
                }
            ));
        }
    }
    
    /// <summary>
    /// The popup counts as finished only when no stored tween and not the background fade is
    /// enabled. With m_debug set the object stays active after playback.
    /// </summary>
    public void Update()
    {
        bool finished = true;
        for(int i = 0, iEnd = m_tweens.Count; i < iEnd; i++)
        {
            if(m_tweens[i].enabled)
            {
                finished = false;
            }
        }

        if(m_bkgFade.enabled)
        {
            finished = false;
        }

        if(!m_debug)
        {
            if(finished)
            {
                gameObject.SetActive(false);
                m_bkgFade.gameObject.SetActive(false);
            }
        }
    }

    public bool IsPlaying()
    {
        // True while tweens started by DisplayUnlock or DebugPlay are still playing.
        return m_tweenFinished > 0;
    }
}
