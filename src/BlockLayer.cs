/*
 * Shows and removes a blocking overlay prefab loaded from Resources and placed under the object
 * tagged "Canvas". Show only creates the object. The static reference that Remove uses is set in
 * Start, so Remove finds the layer only after its Start has run.
 */
using UnityEngine;

public class BlockLayer : MonoBehaviour
{
    static BlockLayer m_instance;

    void Start()
    {
        m_instance = this;
    }

    public static void Show(string name = "BlockLayer")
    {
        var prefab = Resources.Load(name) as GameObject;
        var layerGo = prefab != null ? Instantiate(prefab) : null;
        if (layerGo != null)
        {
            layerGo.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
            layerGo.transform.localScale = Vector3.one;
            layerGo.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// A positive delay defers Dispose through Invoke by method name; zero or a negative delay
    /// disposes at once.
    /// </summary>
    public static void Remove(float delay = 0)
    {
        if (m_instance)
        {
            if (delay > 0)
                m_instance.Invoke("Dispose", delay);
            else
                m_instance.Dispose();
        }
    }

    public void Dispose()
    {
        Destroy(gameObject);
        if (m_instance == this)
            m_instance = null;
    }
}
