/*
 * Localized strings are looked up from an embedded resource table by enum key and cached per key.
 * The culture comes from a platform ILocalization service resolved through Mvx; SetLocale empties
 * the cache and then asks that service to apply its locale. String keys are parsed into the enum
 * and then take the same cached path.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using MvvmCross.Platform;

using Eltalia.MvvmCross.Plugins.Localization.Resx;

namespace Eltalia.MvvmCross.Plugins.Localization
{
    public interface ILocalization
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale();
    }

    /// <summary>
    /// Each member's name is passed through ToString() as the resource entry name, so renaming a
    /// member changes which entry it reads.
    /// </summary>
    public enum StringKey
    {
        Yes,
        No,
        On,
        Off,
        OK,
        Done,
        Continue,
        Save,
        Delete,
        Cancel,
        Close,
        Apply,
        Clear,
        Reset,
        Error,
        More,
        Discard,
        Search,
        Info,
        Call,
        GoTo,
        ExtremeRisk,
        AtRisk,
        Exposed,
        Fair,
        IdentityAce,

        Quit,
        Skip,
        Next,
        Back,

        DOJTermsText,

        WelcomeTitle,
        WelcomeDescription,

        BannerTitleSingleQuiz,
        BannerTitle,
        BannerBody,
        BannerTitleMultipleQuiz,
        BannerSubtitle,

        DisclaimerFooter,

        IdentityTheft_ToolbarTitle,

        Quizzes_ViewTitle,
        Available_Text,
        Started_Text,
        Complete_Text,
        QuizzQuit_Title,
        QuizzQuit_Text,
        QuizzQuitOnboard_Text,
        QuizzQuitOnboard_Title,
        QuizzQuitButton_Title,
        QuizzSkip_Text,
        QuizzSkip_Title,
        Quizz_Nah,
        QuizResultText_OK,
        QuizResultText_Bad,
        QuizResultText_Good,
        NewQuizTitle,

        NewQuizText,
        QuizzSkipOnboardButton_Title, QuizzQuitOnboardButton_Title,
        NoNewQuizzes,
        QuizAvailable,
        QuizzesAvailable,
        Home_ViewTitle,
        Home_ViewHeader,
        VictimQuiz_ToolbarTitle,
        ScoreInfo_ToolbarTitle,
        Settings_ViewTitle,
        Settings_ShareText,
        Settings_LocationText,
        Settings_NotificationText,
        Settings_EditAvatarText,
        Resources_ViewTitle,
        ContactUs_ViewTitle,
        ContactUs_AboutUs,
        Notifications_ViewTitle,
        NotificationDetails_ViewTitle,
        Notifications_NoContentText,
        Contacts_CallDialog_TitleFormat,

        CaseLog_ViewTitle,
        CaseLog_NoActivity,
        CaseLog_InstructionText,
        CaseLog_RecentActivityText,
        CaseLog_ExportText,
        CaseLog_NoCasesTitle,
        CaseLog_NoCasesBody,
        AddCaseLog_ViewTitle,
        AddCaseLog_SearchInstructionText,
        AddCaseLog_OtherCategory,
        AddCaseLog_OtherCategoryDialog_Title,
        AddCaseLog_OtherCategoryDialog_Body,
        AddCaseLog_CustomAction_Placeholder,
        AddCaseLog_ActionTaken,
        AddCaseLog_AddNewCell,
        AddCaseLogTapHereTitle, AlertNevermindButtonTitle, CaseLogCategoryViewCommonContactsHeader, ExportCaseLogButton, Oops, OpenThisSiteAsrkPertTitle, PageContactUsBody,
        QuestionContactSubtitle, Quiz, Quizzes, Submit, VictimQuizViewDescription1, VictimQuizViewDescription2, VisitThisSiteButtonTitle,
        app_tabname_home, app_tabname_resources, app_tabname_contact_us, app_tabname_notifications, app_tabname_case_log, app_title_home, AppTabAvailableTitle, AppTabStartedTitle,
        AppTabCompletedTitle, AppVictimQuizTitle, ARBackButtonLabel, ARConfirmButtonTitle, ButtonNext, ButtonReport, CancelAction, EditAvatar, HeadlineText, SubtextText, Help,
        MultipleQuizzesAvailable, NewQuizAvailableTitle, MyQuizzesTitle, Notification, Notifications, NotificationsMessage, NotificationsTitle, QuizTutorialBtn,
        QuizzesProgressCompleted, ScoreInfoTitle, Settings, StartBtn, TheQuizzRequestNotifBody, TheQuizzRequestNotifTitle
    }

    public static class Localization
    {
        /// <summary>
        /// Cache keyed only by StringKey, not culture, so it must be emptied whenever the culture
        /// changes, or old-language values persist.
        /// </summary>
        private static readonly Dictionary<StringKey, string> dictionary;
        private static ResourceManager ResourceManager;
        public static CultureInfo CurrentCultureInfo { get; set; }

        /// <summary>
        /// Runs on first use of any Localization member, so ILocalization must already be
        /// resolvable through Mvx at that point.
        /// </summary>
        static Localization()
        {
            CurrentCultureInfo = Mvx.Resolve<ILocalization>().GetCurrentCultureInfo();

            dictionary = new Dictionary<StringKey, string>();
        }

        public static void SetLocale()
        {
            // Clearing first makes each later GetString call read the resources again under the
            // new culture.
            dictionary.Clear();

            Mvx.Resolve<ILocalization>().SetLocale();
        }

        public static string GetString(this StringKey key)
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            
            if(ResourceManager == null)
            {
                // Created lazily on the first cache miss and then kept for all later lookups.
                ResourceManager = new ResourceManager("Eltalia.MvvmCross.Plugins.Localization.Resx.LocalizedStrings", typeof(Localization).GetTypeInfo().Assembly);
            }

            // A missing entry yields null, and that null is cached like any other value.
            string value = ResourceManager.GetString(key.ToString(), CurrentCultureInfo);

            dictionary.Add(key, value);

            return value;
        }

        public static string GetString(this string key)
        {
            try
            {
                // Enum.Parse also accepts numeric text, so "999" parses to a value with no member;
                // the IsDefined check turns that into null.
                var stringKey = (StringKey)System.Enum.Parse(typeof(StringKey), key);
                if(!System.Enum.IsDefined(typeof(StringKey), stringKey))
                {
                    return null;
                }
                return stringKey.GetString();
            } catch(System.ArgumentException)
            {
                return null;
            }
        }

        public static string GetTwoLetterISOLanguageName()
        {
            // Falls back to "en" when no culture has been set.
            return CurrentCultureInfo?.TwoLetterISOLanguageName ?? "en";
        }
    }
}
