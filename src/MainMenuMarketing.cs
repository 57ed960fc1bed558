/*
 * Decides what promotional content the main menu shows and tracks its focus to show or hide a
 * more-apps button. ShowMainMenuMarketing picks one action from the previously active view: a
 * launch interstitial plus telemetry after intro views, a rating prompt or interstitial deferred
 * until a payoff completes, or a home-button interstitial after returning from listed views.
 * OnMainMenuLoaded and OnMainMenuDestroyed must be paired so the reachability callback is
 * registered and removed. The more-apps button shows only while the menu has focus and the
 * internet is reachable.
 */
#region Using Directives

using UnityEngine;
using System.Collections.Generic;

#endregion

/// <summary>
/// Handles the interstitials, rating prompt and more apps button of the main menu.
/// </summary>
public class MainMenuMarketing
{
    /// <summary>
    /// View keys after which reaching the main menu is handled as a game launch.
    /// </summary>
    private static readonly List<string> INTRO_VIDEO_VIEWS = new List<string>
    {
        "CHARTBOOST_INTRO_VIDEO",
        "INTRO",
        "NATIVE_MOVIE_PLAYER",
        "SPLASH",
    };

    /// <summary>
    /// View keys after which the home-button interstitial is shown.
    /// </summary>
    private static readonly List<string> VALID_LAST_ACTIVE_VIEWS = new List<string>
    {
        "PAUSE_MENU",
        "FAILED_RUN_MENU",
        "STABLE",
    };

    private const string GAME_LAUNCH_EVENT = "SwrveMessage_GameLaunch";

    /// <summary>
    /// Starts true so the first focus loss is treated as a change.
    /// </summary>
    private bool m_MainMenuHasFocus = true;

    public void ShowMainMenuMarketing()
    {
        // Branches are tried in order and at most one runs.
        if( IsPreviousViewAnIntroVideo() )
        {
            ShowInterstitial( "Launch" );
            LandanoTelemetryWrapper.LogEvent( GAME_LAUNCH_EVENT, null, false );
        }
        else if( PayoffController.IsInPayoff && ( ( PayoffController.PayoffAchievement != null ) ^ AchievementManager.Instance.AreAllAchievementsEarned( PayoffController.PayoffCharacter ) ) )
        {
            // Deferred until the payoff ends; the handler unsubscribes itself so it runs once.
            PayoffController.OnPayoffComplete += OnPayoffComplete;
        }
        else if( ShouldShowHomeButtonInterstitial() )
        {
            ShowInterstitial( "HomeButton" );
        }
    }

    public void ShowMoreApps()
    {
        if( !FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView != null )
        {
            ShowMoreApps( LandanoInternetReachability.Instance.IsInternetReachable );
        }
    }

    public void HideMoreApps()
    {
        if( !FlowManager.IsInstanceNull && FlowManager.Instance.CurrentView != null && !MoreAppsManager.IsInstanceNull )
        {
            MoreAppsManager.Instance.HideMoreAppsButton();
        }
    }

    public void OnMainMenuLoaded()
    {
        // The bool overload is registered, so reachability changes re-evaluate the button.
        LandanoInternetReachability.Instance.RegisterCallback( ShowMoreApps );
    }

    public void OnMainMenuDestroyed()
    {
        if( !LandanoInternetReachability.IsInstanceNull )
        {
            LandanoInternetReachability.Instance.UnRegisterCallback( ShowMoreApps );
        }

        if( !MoreAppsManager.IsInstanceNull )
        {
            MoreAppsManager.Instance.HideMoreAppsButtonImmediately( true );
        }
    }

    public void OnMainMenuFocusChanged( bool hasFocus )
    {
        // Repeated reports of the same focus value do nothing.
        if( hasFocus != m_MainMenuHasFocus )
        {
            m_MainMenuHasFocus = hasFocus;

            if( m_MainMenuHasFocus )
            {
                ShowMoreApps();
            }
            else
            {
                HideMoreApps();
            }
        }
    }

    private bool IsPreviousViewAnIntroVideo()
    {
        return INTRO_VIDEO_VIEWS.Contains( FlowManager.Instance.LastActiveViewKey );
    }

    private void ShowInterstitial( string location )
    {
        // No interstitial is shown until the first-time experience has been completed.
        if( SaveManager.Instance.HasCompletedNewFtux )
        {
            AdvertisementHelper.ShowInterstitial( location, 0f, string.Empty );
        }
    }

    private void ShowRateThisAppOrChartboost( string location )
    {
        // Short-circuits: an already rated app gets neither prompt nor interstitial, and the
        // interstitial is used only when the rating popup does not trigger.
        if( !RateThisAppManager.Instance.IsAppRated && !RateThisAppManager.Instance.TriggerPopup() )
        {
            ShowInterstitial( location );
        }
    }

    private bool ShouldShowHomeButtonInterstitial()
    {
        return VALID_LAST_ACTIVE_VIEWS.Contains( FlowManager.Instance.LastActiveViewKey );
    }

    private void OnPayoffComplete()
    {
        PayoffController.OnPayoffComplete -= OnPayoffComplete;

        ShowRateThisAppOrChartboost( "MainMenu" );
    }

    private void ShowMoreApps( bool isInternetReachable )
    {
        if( !MoreAppsManager.IsInstanceNull )
        {
            if( m_MainMenuHasFocus && isInternetReachable )
            {
                MoreAppsManager.Instance.ShowMoreAppsButton( "MainMenu", "Prefabs/MoreApps/MainMenu_MoreAppsAnchor" );
                MoreAppsManager.Instance.MoreAppsOpeningCallback();
            }
            else
            {
                // Hidden immediately when the menu is unfocused or offline.
                MoreAppsManager.Instance.HideMoreAppsButtonImmediately( true );
            }
        }
    }
}
