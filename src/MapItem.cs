/*
 * Shows one expandable entry of the map legend and is the base for the more specific entries.
 * Awake caches the Animator and LayoutElement, and both must exist before StateChanged or Update
 * run. Build fills the text and sprites from iconPoint. StateChanged reads the Toggle, drives the
 * animator's IsVisible flag, sets animate and tells UIMap. From then on Update resizes the entry
 * each frame from detailsContainer and animationValue. Subclasses extend Build and StateChanged
 * and call the base versions first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviour
{
    [Header("Data")] public float animationValue;
    public UIMap UIMap;
    public MapIconPoint iconPoint;

    [Header("Fields")] public Text headerText;
    public Text descriptionText;
    public Image iconBackground;
    public Image icon;
    public Toggle toggle;
    public RectTransform detailsContainer;
    
    protected bool isActive = false;
    protected Animator animator;
    protected LayoutElement layoutElement;
    protected bool _animate = false;
    protected bool isNarrow = false;

    protected bool state = false;
    protected bool animate = false;

    protected virtual void Awake()
    {
        animator = GetComponent<Animator>();
        layoutElement = GetComponent<LayoutElement>();
    }

    public virtual void Build()
    {
        if (iconPoint.farmBuilding != null)
        {
            headerText.text = iconPoint.farmBuilding.buildingName.ToUpper();
            descriptionText.text = iconPoint.farmBuilding.buildingDescription;
        }

        // FARM_BUILDING sets only the background. DEALER and GRAIN_DEALER also take the icon from
        // the building's atlas, and PLAYER hides the background. Any other type leaves both
        // sprites unchanged.
        switch (iconPoint.type)
        {
            case MapIconPoint.MapIconType.FARM_BUILDING:
                iconBackground.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", "home");
                break;

            case MapIconPoint.MapIconType.DEALER:
                iconBackground.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", "dealer");
                icon.sprite = SpritesAtlas.GetInstance()
                    .GetSprite(iconPoint.farmBuilding.iconAtlasName, iconPoint.farmBuilding.iconName);
                break;
            
            case MapIconPoint.MapIconType.GRAIN_DEALER:
                iconBackground.sprite = SpritesAtlas.GetInstance().GetSprite("icons_atlas", "dealer");
                icon.sprite = SpritesAtlas.GetInstance()
                    .GetSprite(iconPoint.farmBuilding.iconAtlasName, iconPoint.farmBuilding.iconName);
                break;
            
            case MapIconPoint.MapIconType.PLAYER:
                iconBackground.enabled = false;
                break;
        }

        // Non-empty map-point fields override the building's text and icon. A map-point
        // description is upper-cased, while a building description is shown as written.
        if (iconPoint.mapPointName != String.Empty)
        {
            headerText.text = iconPoint.mapPointName.ToUpper();
        }
        if (iconPoint.mapPointDescription != String.Empty)
        {
            descriptionText.text = iconPoint.mapPointDescription.ToUpper();
        }
        // The icon is replaced only when both the atlas name and the sprite name are given.
        if (iconPoint.mapPointIconAtlasName != String.Empty && iconPoint.mapPointIconName != String.Empty)
        {
            icon.sprite = SpritesAtlas.GetInstance()
                .GetSprite(iconPoint.mapPointIconAtlasName, iconPoint.mapPointIconName);
        }
    }

    public virtual void Refresh()
    {
        
    }
    
    public virtual void StateChanged()
    {
        state = GetComponent<Toggle>().isOn;

        animator.SetBool("IsVisible", state);
        animate = true;
        UIMap.ItemStateChanged(this);
    }

    private void Update()
    {
        // Nothing in this class clears animate, so once the toggle has changed, the height is
        // recomputed every frame.
        if (animate)
        {
            if (!isNarrow)
            {
                // 80 is the collapsed height, and the details add their height scaled by
                // animationValue. With details 120 high and animationValue 0.5, the height is
                // FloorToInt(80 + 60) = 140. A null descriptionText counts as visible.
                if (descriptionText == null || descriptionText.IsActive())
                {
                    layoutElement.preferredHeight =
                        Mathf.FloorToInt(80 + detailsContainer.rect.height * animationValue);
                }
                else
                {
                    layoutElement.preferredHeight = 80;
                }
            }
            else
            {
                layoutElement.preferredHeight = 80;
            }
        }
    }
}
