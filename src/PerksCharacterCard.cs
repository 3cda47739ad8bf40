/*
 * A perk card: its levels are perks, not character stats, shown as six stars and a row of perk
 * thumbnails, and the top level is fixed at 6. The base class still runs zooming, unlocking and
 * upgrade payment, and reaches this class through the overridden SetStarsLevel,
 * SetStarsAndMaterial and UpdateProperties. The star count here equals currentLevel, not
 * currentLevel + 1.
 */
using UnityEngine;

public class PerksCharacterCard : CharacterCard
{
    public Renderer star4;
    public Renderer star5;
    public Renderer star6;
    
    /// <summary>
    /// Needs at least six renderers, because SetStarsAndMaterial fills indices 0 to 5.
    /// </summary>
    public Renderer[] perkThumbsRenderers;

    /// <summary>
    /// All six stars are always shown, whatever characterReady is; values outside 0 to 6 leave the
    /// materials unchanged.
    /// </summary>
    protected override void SetStarsLevel(int starsLevel)
    {
        star1.gameObject.active = true;
        star2.gameObject.active = true;
        star3.gameObject.active = true;
        star4.gameObject.active = true;
        star5.gameObject.active = true;
        star6.gameObject.active = true;

        switch(starsLevel)
        {
            case 0:
                star1.sharedMaterial = starEmptyMaterial;
                star2.sharedMaterial = starEmptyMaterial;
                star3.sharedMaterial = starEmptyMaterial;
                star4.sharedMaterial = starEmptyMaterial;
                star5.sharedMaterial = starEmptyMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;

            case 1:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starEmptyMaterial;
                star3.sharedMaterial = starEmptyMaterial;
                star4.sharedMaterial = starEmptyMaterial;
                star5.sharedMaterial = starEmptyMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;

            case 2:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starEmptyMaterial;
                star4.sharedMaterial = starEmptyMaterial;
                star5.sharedMaterial = starEmptyMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;

            case 3:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starFullMaterial;
                star4.sharedMaterial = starEmptyMaterial;
                star5.sharedMaterial = starEmptyMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;
            case 4:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starFullMaterial;
                star4.sharedMaterial = starFullMaterial;
                star5.sharedMaterial = starEmptyMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;

            case 5:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starFullMaterial;
                star4.sharedMaterial = starFullMaterial;
                star5.sharedMaterial = starFullMaterial;
                star6.sharedMaterial = starEmptyMaterial;
                break;

            case 6:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starFullMaterial;
                star4.sharedMaterial = starFullMaterial;
                star5.sharedMaterial = starFullMaterial;
                star6.sharedMaterial = starFullMaterial;
                break;
        }
    }
    /// <summary>
    /// Fixed at 6, apart from the length of propertyValues.
    /// </summary>
    public override int MaxLevel{ get{ return 6; } }
	
    /// <summary>
    /// Lock status is ignored here. With currentLevel 2: two full stars, the zoomed-out thumbnail
    /// is thumbsPerks[2], perk renderers 0 and 1 get thumbsPerks[1] and [2], and 2 to 5 get the
    /// locked material. thumbsPerks needs indices 0 to 6.
    /// </summary>
    protected override void SetStarsAndMaterial()
    {
        SetStarsLevel(currentLevel);
        thumbImageZoomedOut.sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[currentLevel];

        for(int i = 0; i < currentLevel; ++i)
        {
            perkThumbsRenderers[i].sharedMaterial = GamePlayController.Instance.pauseMenuController.thumbsPerks[i + 1];
        }
        for(int i = currentLevel; i < MaxLevel; ++i)
        {
            perkThumbsRenderers[i].sharedMaterial = thumbLockedMaterial;
        }
    }
    /// <summary>
    /// No progress bars are updated; the texts name and describe the next perk, currentLevel + 1.
    /// </summary>
    protected override void UpdateProperties()
    {
        // Limits the level to [0, 6], so pointsRequiredPerLevelUpgrade is read only for levels 0
        // to 5, below the top.
        currentLevel = Mathf.Clamp(currentLevel, 0, MaxLevel);
        if(currentLevel <= MaxLevel - 1)
        {
            textLevelZoomedIn.SetText(Language.Instance.GetText("NEXT") + ": " + Language.Instance.GetText("PERK_NAME_" + (currentLevel + 1)));
            textCharacterDescription.SetText("PERK_DESCRIPTION_" + (currentLevel + 1));
        }
            
        else
            buttonUpgrade.transform.parent.gameObject.SetActiveRecursively(false);

        SetStarsAndMaterial();
        // At level 6 every perk is owned: the upgrade button is hidden and its exclusion cleared a
        // frame later.
        if(currentLevel > MaxLevel - 1 && buttonUpgrade != null)
        {
            buttonUpgrade.gameObject.SetActiveRecursively(false);
            StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		}
		else if(buttonUpgrade != null)
		{
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("PURCHASE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
		}
    }
}
