using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slide-in popup. Showing it plays its In transitions, hides the main screen and brings in the post-effect
/// tweens; hiding it plays its Out transitions, hides it once they have run, and brings the main screen back.
/// </summary>
public class ProgressGamePopupBase : ProgressGameBase
{
    public class TransitionAnimation
    {
        public enum Type
        {
            In,
            Out
        }

        public Type m_type;
        public Animator m_animator;
        public string m_animStateName;
    }

    /// <summary> How long the Out transitions run before the popup hides. </summary>
    const float kOutroSeconds = 0.3f;

    public List<TransitionAnimation> m_transitionAnims = new List<TransitionAnimation>();
    public string m_inAnim;
    public string m_outAnim;

    private bool m_closing;
    private GameObject m_mainMenu;

    public override void ActivateGameObject()
    {
        m_closing = false;
        base.ActivateGameObject();
        PlayTransitions(TransitionAnimation.Type.In);
        if (m_mainMenu == null)
        {
            m_mainMenu = GameObject.Find("MainScreen");
        }
        if (m_mainMenu != null)
        {
            m_mainMenu.SetActive(false);
        }
        foreach (PGUITweener tween in FindObjectsOfType<PGUITweener>())
        {
            tween.PlayForward();
        }
    }

    public override void DeactivateGameObject()
    {
        DoMecanimOutro();
        DoEnableMainMenu();
        DoPostFxOutro();
    }

    /// <summary> Shows the popup when it is hidden or closing, else hides it. </summary>
    public void ToggleGameObject()
    {
        if (gameObject.activeSelf && !m_closing)
        {
            DeactivateGameObject();
        }
        else
        {
            ActivateGameObject();
        }
    }

    private void PlayTransitions(TransitionAnimation.Type type)
    {
        foreach (TransitionAnimation transition in m_transitionAnims)
        {
            if (transition.m_type == type && transition.m_animator != null)
            {
                transition.m_animator.Play(transition.m_animStateName);
            }
        }
    }

    protected void DoMecanimOutro()
    {
        PlayTransitions(TransitionAnimation.Type.Out);
        if (gameObject.activeInHierarchy)
        {
            m_closing = true;
            StartCoroutine(HideAfterOutro());
        }
    }

    private IEnumerator HideAfterOutro()
    {
        yield return new WaitForSeconds(kOutroSeconds);
        if (m_closing)
        {
            m_closing = false;
            gameObject.SetActive(false);
        }
    }

    protected void DoEnableMainMenu()
    {
        if (m_mainMenu != null)
        {
            m_mainMenu.SetActive(true);
        }
    }

    protected void DoPostFxOutro()
    {
        foreach (PGUITweener tween in FindObjectsOfType<PGUITweener>())
        {
            tween.PlayReverse();
        }
    }
}
