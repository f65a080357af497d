using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "Collider" of a reward particle: it flies to the particle's "Attractor" and, on reaching it, runs its collision
/// callbacks once with its id.
/// </summary>
public class CollisionListener : MonoBehaviour
{
    public delegate void OnCollision(int id);

    public List<OnCollision> m_onCollisionCallback = new List<OnCollision>();
    public float m_flightSeconds = 0.4f;

    private static int s_lastId = 0;
    private readonly int m_id = ++s_lastId;
    private Vector3 m_from;
    private float m_elapsed;
    private bool m_reached;

    public int GetId()
    {
        return m_id;
    }

    void Start()
    {
        m_from = transform.position;
    }

    void Update()
    {
        GameObject attractor = transform.parent.gameObject.FindChild("Attractor");
        m_elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(m_elapsed / m_flightSeconds);
        transform.position = m_from + (attractor.transform.position - m_from) * t;
        if (t >= 1f && !m_reached)
        {
            m_reached = true;
            foreach (OnCollision callback in m_onCollisionCallback.ToArray())
            {
                callback(m_id);
            }
        }
    }
}
