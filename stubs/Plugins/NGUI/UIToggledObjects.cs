// Stand-in for NGUI's UIToggledObjects: shows the `activate` objects (and hides the `deactivate` ones) while the toggle on its object is on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : BaseMonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();
    public List<GameObject> deactivate = new List<GameObject>();

    void Awake()
    {
        UIToggle toggle = GetComponent<UIToggle>();
        if (toggle != null)
        {
            toggle.onChange.Add(new EventDelegate(Toggle));
        }
    }

    public void Toggle()
    {
        bool val = UIToggle.current.value;
        if (!enabled)
        {
            return;
        }
        for (int i = 0; i < activate.Count; ++i)
        {
            if (activate[i] != null)
            {
                activate[i].SetActive(val);
            }
        }
        for (int i = 0; i < deactivate.Count; ++i)
        {
            if (deactivate[i] != null)
            {
                deactivate[i].SetActive(!val);
            }
        }
    }
}
