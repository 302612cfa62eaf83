/*
 * Runs the header menu's open and closed states across the header buttons, a pair of open and
 * close toggles, and two notification badges. Open and Close tween each listed button, skipping
 * the achievement button while achievements are disabled. They also swap which toggle is shown and
 * move the badge between the menu and present entries. SetNortificationCount writes the count to
 * both badges and shows the one that fits the current state, which it judges from whether the open
 * toggle is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeaderMenu : MonoBehaviour {
    private EX2D_GUIController m_Owner = null;

    [SerializeField]
    private EX2D_Button m_ButtonOpen;
    [SerializeField]
    private EX2D_Button m_ButtonClose;

    [SerializeField]
    private PrefabLocator m_NotificationBadge_Menu;
    [SerializeField]
    private PrefabLocator m_NotificationBadge_Present;

    [SerializeField]
    private HeaderButton m_ButtonAchievement;

    private bool m_IsEnableAchievement = true;

    [SerializeField]   
    private List<HeaderButton> m_ButtonList = new List<HeaderButton>();

    public void Initialize() {
        m_ButtonList.ForEach(b => b.Initialize());

        NotificationBadge_Menu.Init();
        NotificationBadge_Present.Init();

        // Starts in the closed state, with the open toggle visible and the close toggle hidden.
        ButtonOpen.gameObject.SetActive(true);
        ButtonClose.gameObject.SetActive(false);
    }

    public void SetOwner(EX2D_GUIController owner) {
        m_Owner = owner;
    }

    public void Open() {
        m_ButtonList.ForEach(b => {
            // True for every button while achievements are enabled; otherwise true for every
            // button except m_ButtonAchievement.
            if (IsEnableAchievement || (!IsEnableAchievement && !b.Equals(m_ButtonAchievement))) {
                b.Open();
            }
        });

        ButtonOpen.gameObject.SetActive(false);
        ButtonClose.gameObject.SetActive(true);

        NotificationBadge_Present.Show();
        NotificationBadge_Menu.Hide();
    }

    public void Close() {
        m_ButtonList.ForEach(b => {
            if (IsEnableAchievement || (!IsEnableAchievement && !b.Equals(m_ButtonAchievement))) {
                b.Close();
            }
        });

        ButtonOpen.gameObject.SetActive(true);
        ButtonClose.gameObject.SetActive(false);

        NotificationBadge_Present.Hide();
        NotificationBadge_Menu.Show();
    }

    public void SetNortificationCount(int count) {
        NotificationBadge_Menu.SetCount(count);
        NotificationBadge_Present.SetCount(count);

        // activeInHierarchy is false when any parent is inactive, so a hidden menu is treated as
        // open here.
        if (ButtonOpen.gameObject.activeInHierarchy) {
            NotificationBadge_Menu.Show();
            NotificationBadge_Present.Hide();
        } else {
            NotificationBadge_Menu.Hide();
            NotificationBadge_Present.Show();
        }
    }

    public EX2D_GUIController Owner { get { return m_Owner; } }

    public bool IsEnableAchievement {
        get {
            return m_IsEnableAchievement;
        }

        set {
            m_IsEnableAchievement = value;
        }
    }

    public EX2D_Button ButtonOpen { get { return m_ButtonOpen; } }
    public EX2D_Button ButtonClose { get { return m_ButtonClose; } }
    /// <summary>
    /// Each access goes through PrefabLocator.GetInstance instead of using a cached reference.
    /// </summary>
    public NotificationBadge NotificationBadge_Menu { get { return m_NotificationBadge_Menu.GetInstance<NotificationBadge>(); } }
    public NotificationBadge NotificationBadge_Present { get { return m_NotificationBadge_Present.GetInstance<NotificationBadge>(); } }
}
