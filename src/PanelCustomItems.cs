/*
 * Drives the cosmetic items grid. Initialize makes sure the catalogue exists, replaces the grid
 * with one button per item and hides the color swatches. ClosePanel plays the Hide animation, then
 * deactivates the panel and destroys its buttons half a second later, so Initialize must run again
 * before reopening. InitializeColorOptionsButtons shows one swatch per option, in order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PanelCustomItems : MonoBehaviour
{
    public GameObject prefabButton;
    public GameObject gridLayout;
    public List<CharacterCustomItemButton> arrayButtons;
    public Animator animatorPanel;

    public CustomItemButtonColorOption[] colorOptionsButtons;

    public void Initialize()
    {
        CustomItemsManager.InitializeCustomItems();
        FillGrid();
        HideColorOptions();
    }

    public void ClosePanel()
    {
        animatorPanel.Play("Hide");
        // The panel is deactivated after 0.5 s even if the Hide clip runs longer.
        Invoke("ClosePanelDelay", 0.5f);
    }

    private void ClosePanelDelay()
    {
        gameObject.SetActive(false);
        RemoveSlots();
    }

    public void ReinitializeAllItems()
    {
        foreach(CharacterCustomItemButton ccib in arrayButtons)
        {
            ccib.Reinitialize();
        }
    }

    public void HideColorOptions()
    {
        foreach(CustomItemButtonColorOption ciboo in colorOptionsButtons)
        {
            ciboo.gameObject.SetActive(false);
        }
    }

    public void InitializeColorOptionsButtons(CustomItemPrefab.CustomItemOption[] options)
    {
        HideColorOptions();
        Debug.Log("COLOR OPTIONS: " + gameObject.name);
        // options must not outnumber colorOptionsButtons, or indexing throws; null slots are
        // skipped.
        for (int i = 0; i < options.Length; i++)
        {
            if (colorOptionsButtons[i] != null)
            {
                colorOptionsButtons[i].image.color = options[i].color;
                colorOptionsButtons[i].gameObject.SetActive(true);
            }
        }
    }

    private void FillGrid()
    {
        RemoveSlots();
        arrayButtons = new List<CharacterCustomItemButton>();

        foreach(CustomItemsManager.CustomItem item in CustomItemsManager.customItems)
        {
            // Null entries are skipped, and a prefab without CharacterCustomItemButton is
            // destroyed, so the grid and arrayButtons stay aligned.
            if(item != null)
            {
                GameObject _go = Instantiate(Resources.Load<GameObject>("UI/UI_CustomItems/CustomItemButton"));
                _go.transform.SetParent(gridLayout.transform);
                _go.transform.localScale = new Vector3(1, 1, 1);

                CharacterCustomItemButton cciButton = _go.GetComponent<CharacterCustomItemButton>();
                if (cciButton != null)
                {
                    cciButton.Initialize(item);
                    arrayButtons.Add(cciButton);
                }
                else
                {
                    Destroy(_go);
                }
            }
        }
    }

    public void RemoveSlots()
    {
        // Destroy is deferred to the end of the frame, so indices stay valid; arrayButtons keeps
        // the destroyed buttons until FillGrid replaces it.
        for (int I = 0; I <= gridLayout.transform.childCount - 1; I++)
        {
            Destroy(gridLayout.transform.GetChild(I).gameObject);
        }
    }
}
