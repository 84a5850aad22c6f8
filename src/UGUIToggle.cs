/*
 * Shows the off object whenever the Toggle on this object is unchecked. UpdateToggle must run on
 * each change to keep them in sync.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UGUIToggle : MonoBehaviour
{
    Toggle toggle;

    [SerializeField]
    GameObject off;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
        off.SetActive( !toggle.isOn );
    }

    public void UpdateToggle()
    {
        off.SetActive( !toggle.isOn );
    }
}
