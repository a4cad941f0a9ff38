/*
 * Carousel button that shows one achievement's medal, either the mapped sprite for an unlocked
 * achievement or a locked medal.
 */
using UnityEngine;
using GameCore;

public class AchievementsSelectionButton : CarouselButton 
{
#region private fields
    private UISprite _Background;
#endregion
#region MonoBehaviour methods
    protected override void Awake()
    {
        base.Awake();
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        for(int i = 0; i < sprites.Length;i++)
        {
            // Keeps the child sprite named Background; if several match, the last one found wins.
            if(sprites[i].gameObject.name == "Background")
            {
                _Background = sprites[i];
            }
        }
    }
#endregion
#region CarouselButton methods
    protected override void CenterButtonClicked()
    {
        // A click on the centered button carries no message and no variable.
        MessageToSend = string.Empty;
        VariableToSend = string.Empty;
    }
#endregion

#region Local methods
    public void SetAchievement(Achievement AchievementEnum)
    {
		GameCore.AchievementManager achMgr = null;
		GameCore.ChoreographyData profile = GameCore.Singleton<GameCore.PlaylistProvider>.Instance.GetCurrentUser();
		if(profile != null)
			achMgr = profile.Awards;
        if (achMgr != null && achMgr.IsAchievementUnlocked(AchievementEnum))
        {
            // An unlocked achievement with no entry in the sprite map leaves the background sprite
            // as it was.
            if (GameCore.Clock.AchievementSprites.ContainsKey(AchievementEnum))
            {
                _Background.spriteName = GameCore.Clock.AchievementSprites[AchievementEnum];
            }
        }
        else
        {
            // Also used when there is no current user.
            _Background.spriteName = "Menu_Medal_Locked";
        }
    }
#endregion
}
