/*
 * Menu back button that sends GoBack up the hierarchy, only while the element is in ACTIVE state.
 * A click triggers it, and so does the Escape key on Android. Its collider is disabled in Awake,
 * turned on by OnEnable and the appear hook, and turned off again on disappear, so clicks are
 * ignored while it is hidden.
 */
using UnityEngine;
using GameCore;

public class BackButton : RootElement {

    private Collider _Collider;
    private UIButton _Button;
    private UILocalize _LocalizeComponent;
    public bool Activated = true;

    #region MonoBehaviour methods

    protected override void Awake()
    {
        // Added before base Awake runs, so the panel already exists during the base setup.
        gameObject.AddComponent<UIPanel>();
        base.Awake();
        _Collider = GetComponent<Collider>();
        if (_Collider)
            _Collider.enabled = false;

        _Button = GetComponent<UIButton>();
        _LocalizeComponent = GetComponentInChildren<UILocalize>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (_Collider)
            _Collider.enabled = true;

        if (_Button)
            _Button.isEnabled = true;
    }

    #endregion

    #region RootElement methods
    protected override void SpecificOnAppear()
    {
        if (_Collider)
            _Collider.enabled = true;

        if (_Button)
            _Button.isEnabled = true;
    }

    protected override void SpecificOnDisappear()
    {
        // Only the collider is disabled; the UIButton stays enabled.
        if (_Collider)
            _Collider.enabled = false;
    }
    #endregion
    #region Local methods
    private void OnClick()
    {
        if (m_CurrentState == E_State.ACTIVE)
        {
            gameObject.SendMessageUpwards("GoBack");
        }
    }

    private void Update()
    {
        // The Android back key arrives as Escape; Activated lets a panel turn off this path while
        // clicks still work.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Activated)
            {
                if (m_CurrentState == E_State.ACTIVE)
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        gameObject.SendMessageUpwards("GoBack");
                    }
                }
            }
        }
    }

    public void SetLocKey(string NewKey)
    {
        // Has no effect when Awake found no UILocalize child.
        if (_LocalizeComponent)
        {
            _LocalizeComponent.key = NewKey;
            _LocalizeComponent.Localize();
        }
    }

    #endregion
}
