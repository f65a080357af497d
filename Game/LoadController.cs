/*
 * Shows a loading panel that survives the switch into the Game scene and starts that scene
 * loading. Once the scene has loaded it waits a minimum time, triggers the welcome-back countdown,
 * fades the panel out along a curve and destroys itself. s_running is true from the start of the
 * load until the fade ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadController : MonoBehaviour
{
	public static bool s_running;

	public UIPanel m_uiPanel;

	public float m_minDisplayTime = 1.5f;

	public float m_fadeTimeSec = 1f;

	public AnimationCurve m_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	/// <summary>
	/// Accumulates only after the level load, so the minimum display time starts then.
	/// </summary>
	private float m_elapsedTime;

	private bool m_doFade;

	private bool m_showedWelcome;

	public void Start()
	{
		m_uiPanel = GetComponent<UIPanel>();
		m_doFade = false;
		m_elapsedTime = 0f;
		Object.DontDestroyOnLoad(base.gameObject);
		if (SceneManager.GetActiveScene().name != "Game")
		{
			s_running = true;
			SceneManager.LoadSceneAsync("Game");
		}
	}

	public void OnLevelWasLoaded()
	{
		GameUtils.Log.Info("Level Loaded");
		m_doFade = true;
	}

	public void Update()
	{
		if (!m_doFade)
		{
			return;
		}
		m_elapsedTime += Time.deltaTime;
		if (m_elapsedTime <= m_minDisplayTime)
		{
			return;
		}
		Scene sceneByName = SceneManager.GetSceneByName("Game");
		if (!m_showedWelcome)
		{
			GameObject[] rootGameObjects = sceneByName.GetRootGameObjects();
			foreach (GameObject root in rootGameObjects)
			{
				if (root.name == "UI Root")
				{
					root.FindChild("popup_WelcomeBack").GetComponent<WelcomBackController>().StartCountdown(m_fadeTimeSec);
					m_showedWelcome = true;
				}
			}
		}
		// With the defaults 1.5 and 1, at 2.0 s elapsed progress is 0.5 and the eased alpha about
		// 0.5; at 1 or more the panel is removed and unused assets are unloaded.
		float progress = (m_elapsedTime - m_minDisplayTime) / m_fadeTimeSec;
		m_uiPanel.alpha = Mathf.Lerp(1f, 0f, m_curve.Evaluate(progress));
		if (progress >= 1f)
		{
			m_doFade = false;
			base.gameObject.SetActive(value: false);
			s_running = false;
			Object.DestroyImmediate(base.gameObject);
			Resources.UnloadUnusedAssets();
		}
	}
}
