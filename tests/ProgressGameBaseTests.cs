using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ProgressGameBaseTests : EngineTest
{
    public class RecordingPopup : UnlockPopup
    {
        public readonly List<string> m_calls = new List<string>();
        protected override void OnLink() { m_calls.Add("OnLink"); base.OnLink(); }
        public override void ChildAwake() { m_calls.Add("ChildAwake"); }
        public override void ChildStart() { m_calls.Add("ChildStart"); }
        public override void ChildUpdate() { m_calls.Add("ChildUpdate"); }
    }

    public class SlidingPopup : ProgressGamePopupBase
    {
        protected override void OnLink()
        {
            m_transitionAnims.Add(new TransitionAnimation { m_type = TransitionAnimation.Type.In, m_animator = GetComponent<Animator>(), m_animStateName = "popup_in" });
            m_transitionAnims.Add(new TransitionAnimation { m_type = TransitionAnimation.Type.Out, m_animator = GetComponent<Animator>(), m_animStateName = "popup_out" });
        }
    }

    [Fact]
    public void HooksRunInLifeCycleOrder()
    {
        var script = new GameObject("Unlock").AddComponent<RecordingPopup>();
        Assert.Equal(new[] { "OnLink", "ChildAwake" }, script.m_calls);
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
        Assert.Equal(new[] { "OnLink", "ChildAwake", "ChildStart", "ChildUpdate", "ChildUpdate" }, script.m_calls);

        script.DeactivateGameObject();
        Assert.False(script.gameObject.activeSelf);
        script.ActivateGameObject();
        Assert.True(script.gameObject.activeSelf);
    }

    [Fact]
    public void ToggleShowsAndHidesThePopupWithItsAnimations()
    {
        var root = new GameObject("UI Root");
        var main = new GameObject("MainScreen");
        main.transform.parent = root.transform;
        var go = new GameObject("popup");
        go.transform.parent = root.transform;
        Animator animator = go.AddComponent<Animator>();
        var popup = go.AddComponent<SlidingPopup>();
        go.SetActive(false);

        popup.ToggleGameObject();
        Assert.True(go.activeSelf);
        Assert.False(main.activeSelf);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("popup_in"));

        popup.ToggleGameObject();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("popup_out"));
        Assert.True(main.activeSelf);
        EngineLoop.Run(0.5f);
        Assert.False(go.activeSelf);
    }
}
