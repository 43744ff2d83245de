/*
 * Runs the in-game pause overlay. Toggle opens it only while a player exists and is neither
 * blocked nor dead; opening freezes time and registers the menu as a player blocker, and Hide
 * undoes both. The hat, settings and quit-confirm panels swap with the first menu, and each one
 * selects its default button. The tree button closes the menu and starts a coroutine on
 * GameManager that flies a UI tree toward the player's screen position, kills the player on
 * contact and then restores the tree; CancelTreeBtn stops that coroutine when leaving for the main
 * menu.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField] GameObject firstMenu;
    [SerializeField] GameObject quitConfirmMenu;
    [SerializeField] Selectable defaultBtn;
    [SerializeField] GameObject hatMenu;
    [SerializeField] HatBtn hatDefaultBtn;
    public SettingsMenu settingsMenu;
    [SerializeField] Selectable settingsDefaultBtn;
    [SerializeField] Selectable quitConfirmDefaultBtn;
    [SerializeField] Transform hatList;
    [SerializeField] HatBtn hatBtnPrefab;
    [SerializeField] TMP_Text coinCount;

    [Header("Tree Button")]
    [SerializeField] GameObject treeBtn;
    [SerializeField] RectTransform attackTree;
    [SerializeField] RectTransform windUpPos;
    [SerializeField] float windUpTime = 1;
    [SerializeField] float waitTime = 1;
    [SerializeField] float attackSpeed = 1000;
    [SerializeField] float attackLife = 3;
    [SerializeField] float hitForce = 2000;

    /// <summary>
    /// NonSerialized, so the Inspector never stores it; Toggle flips it before choosing Show or
    /// Hide.
    /// </summary>
    [System.NonSerialized] public bool showing;
    /// <summary>
    /// The tree's original local position, parent and scale are captured in Start and restore it
    /// after an attack moves it under this menu.
    /// </summary>
    Vector3 treeStartLocalPos;
    Transform treeStartParent;
    Vector3 treeStartScale;
    /// <summary>
    /// Kept so CancelTreeBtn can stop the attack. It is not cleared when the attack ends, so a
    /// later cancel just resets the tree again.
    /// </summary>
    IEnumerator attackCoroutine;
    /// <summary>
    /// One button per hat slot, in the same order as hatStates and settings.hats.
    /// </summary>
    List<HatBtn> hatBtns = new List<HatBtn>();

    private void Start()
    {
        treeStartLocalPos = attackTree.localPosition;
        treeStartParent = attackTree.parent;
        treeStartScale = attackTree.localScale;

        hatDefaultBtn.menu = this;
        // The buttons are created once, from the active file's hat count, so activeFile must be
        // set before this scene starts.
        for(int i = 0; i < PlayerData.activeFile.hatStates.Length; i++)
        {
            var hatBtn = Instantiate(hatBtnPrefab, hatList);
            hatBtn.menu = this;
            hatBtns.Add(hatBtn);
        }

        RefreshHatStates();
    }

    public void RefreshHatStates()
    {
        // Index i pairs settings.hats[i] with hatStates[i], and a hat shows as worn when
        // currentHat equals i, so -1 marks none.
        for (int i = 0; i < PlayerData.activeFile.hatStates.Length; i++)
            hatBtns[i].Set(GameManager.instance.settings.hats[i], PlayerData.activeFile.hatStates[i], PlayerData.activeFile.currentHat == i);
    }

    public void Toggle()
    {
        // Only opening is gated; closing goes through even if the player has died in the meantime.
        if(!showing)
        {
            if (PlayerController.instance == null || PlayerController.instance.blocked || PlayerController.instance.dead)
                return;
        }

        showing = !showing;

        if (showing)
            Show();
        else
            Hide();
    }

    void Show()
    {
        PlayerController.instance?.blockers.Add(this);
        // Time stays frozen while the menu is shown, and Hide sets the scale back to 1, not to any
        // earlier value.
        Time.timeScale = 0;
        firstMenu.SetActive(true);
        defaultBtn.Select();
        GameManager.instance.interactPrompt.Hide();
    }

    void Hide()
    {
        PlayerController.instance?.blockers.Remove(this);
        Time.timeScale = 1;
        firstMenu.SetActive(false);
        hatMenu.SetActive(false);
        settingsMenu.gameObject.SetActive(false);
        quitConfirmMenu.SetActive(false);
        // Clears UI focus so no hidden button keeps taking navigation input.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToFirstMenu()
    {
        firstMenu.SetActive(true);
        settingsMenu.gameObject.SetActive(false);
        hatMenu.SetActive(false);
        quitConfirmMenu.SetActive(false);
        defaultBtn.Select();
    }

    public void ToHatMenu()
    {
        RefreshHatStates();
        coinCount.text = $"Coins: {PlayerData.activeFile.coinCount}";

        firstMenu.SetActive(false);
        hatMenu.SetActive(true);
        hatDefaultBtn.button.Select();
    }

    public void ToSettingsMenu()
    {
        firstMenu.SetActive(false);
        settingsMenu.gameObject.SetActive(true);
        settingsDefaultBtn.Select();
    }

    public void ToQuitConfirm()
    {
        firstMenu.SetActive(false);
        quitConfirmMenu.SetActive(true);
        quitConfirmDefaultBtn.Select();
    }

    public void ToMainMenu()
    {
        // The attack coroutine runs on GameManager, not on this menu, so it is stopped explicitly
        // before leaving.
        CancelTreeBtn();

        // showing is cleared here because Hide does not change it.
        showing = false;
        Hide();
        SceneManager.LoadScene(0);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void WishlistLink()
    {
        Application.OpenURL("https://store.steampowered.com/app/4171850/Trees_Hate_You");
    }

    public void TreeBtn()
    {
        // The tree moves under this menu as its first child, keeping its world position and
        // drawing behind the other UI.
        treeBtn.SetActive(false);
        attackTree.gameObject.SetActive(true);
        attackTree.SetParent(transform, true);
        attackTree.SetAsFirstSibling();

        // Toggle closes the menu, which sets time back to 1 so the coroutine's WaitForSeconds can
        // elapse.
        Toggle();

        attackCoroutine = DoAttack();
        // Started on GameManager, so stopping it has to go through that same object, as
        // CancelTreeBtn does.
        GameManager.instance.StartCoroutine(attackCoroutine);
    }

    IEnumerator DoAttack()
    {
        // The wind-up tweens move and scale the tree to windUpPos, and the wait covers them plus a
        // further pause.
        attackTree.DOAnchorPos(windUpPos.anchoredPosition, windUpTime);
        attackTree.DOScale(windUpPos.localScale, windUpTime);

        yield return new WaitForSeconds(windUpTime + waitTime);

        bool hit = false;
        // The aim point is one unit above the player's position, projected to screen space and
        // then into this menu's local space.
        Vector2 playerPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, PlayerController.instance.transform.position + Vector3.up);
        Vector2 playerAnchorPos = transform.InverseTransformPoint(playerPoint);
        // The direction is fixed at launch, so the tree flies straight and does not follow a
        // player who moves.
        Vector2 dir = playerAnchorPos - attackTree.anchoredPosition;
        // The flight lasts attackLife seconds at attackSpeed units per second, so 3 s at 1000
        // covers 3000 units.
        for (float t = 0; t < attackLife; t += Time.deltaTime)
        {
            attackTree.anchoredPosition += dir.normalized * attackSpeed * Time.deltaTime;

            // Coming within 50 units of the aim point counts as a hit. The hit flag limits the
            // kill, push and effect to once per attack, while the tree keeps flying.
            if (!hit && Vector2.Distance(attackTree.anchoredPosition, playerAnchorPos) < 50)
            {
                PlayerController.instance.Kill();
                PlayerController.instance.ragdoll.AddForce(dir.normalized * hitForce);

                Instantiate(GameManager.instance.impactEffect, PlayerController.instance.transform.position + Vector3.up, Quaternion.identity);

                hit = true;
            }

            yield return null;
        }

        attackTree.gameObject.SetActive(false);
        attackTree.SetParent(treeStartParent);
        attackTree.localPosition = treeStartLocalPos;
        attackTree.localScale = treeStartScale;
        treeBtn.SetActive(true);
    }

    void CancelTreeBtn()
    {
        if(attackCoroutine != null)
        {
            // Kills the wind-up tweens that target the tree so they do not override the reset
            // below.
            DOTween.Kill(attackTree);
            GameManager.instance.StopCoroutine(attackCoroutine);

            attackTree.gameObject.SetActive(false);
            attackTree.SetParent(treeStartParent);
            attackTree.localPosition = treeStartLocalPos;
            attackTree.localScale = treeStartScale;
            treeBtn.SetActive(true);
        }
    }
}
