/*
 * Marks its widget as changed in every Update while enableInvalidate is set, forcing NGUI to
 * rebuild it each frame.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UIInvalidate : MonoBehaviour
{
    private UIWidget widget;
    public bool enableInvalidate = false;
    
    public bool EnabledInvalidate
    {
        get{return enableInvalidate;}
        set
        {
            if(value)
            {
                enableInvalidate = true;
            } 
            else
            {
                // Switching off only raises disableNextFrame. LateUpdate clears both flags after
                // the frame's Updates have run.
                disableNextFrame = true;
            }
        }
    }
    
    private bool disableNextFrame;

    private void Start()
    {
        widget = gameObject.GetComponent<UIWidget>();
    }
    
    private void Update()
    {
        if(enableInvalidate)
        {
            widget.MarkAsChanged();
        }
    }

    private void LateUpdate()
    {
        if(disableNextFrame)
        {
            enableInvalidate = false;
            disableNextFrame = false;
        }
    }
}
