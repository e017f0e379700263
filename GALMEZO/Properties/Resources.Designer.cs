namespace GALMEZO.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GALMEZO.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string aboutUrl4 {
            get {
                return ResourceManager.GetString("aboutUrl4", resourceCulture);
            }
        }
        public static string action_ScenarioReset_Question {
            get {
                return ResourceManager.GetString("action_ScenarioReset_Question", resourceCulture);
            }
        }
        public static string action_ScenarioReset_QuestionTitle {
            get {
                return ResourceManager.GetString("action_ScenarioReset_QuestionTitle", resourceCulture);
            }
        }
        public static string aul_action_PlaySound {
            get {
                return ResourceManager.GetString("aul_action_PlaySound", resourceCulture);
            }
        }
        public static string aul_action_RestoreHealth {
            get {
                return ResourceManager.GetString("aul_action_RestoreHealth", resourceCulture);
            }
        }
        public static string aul_action_SendIrData {
            get {
                return ResourceManager.GetString("aul_action_SendIrData", resourceCulture);
            }
        }
        public static string aul_action_Settings {
            get {
                return ResourceManager.GetString("aul_action_Settings", resourceCulture);
            }
        }
        public static string aul_action_TryBeDamaged {
            get {
                return ResourceManager.GetString("aul_action_TryBeDamaged", resourceCulture);
            }
        }
        public static string aul_event_DamagedByEnemy {
            get {
                return ResourceManager.GetString("aul_event_DamagedByEnemy", resourceCulture);
            }
        }
        public static string aul_event_DamagedByTeamMate {
            get {
                return ResourceManager.GetString("aul_event_DamagedByTeamMate", resourceCulture);
            }
        }
        public static string aul_event_Destroyed {
            get {
                return ResourceManager.GetString("aul_event_Destroyed", resourceCulture);
            }
        }
        public static string aul_event_GetDamage {
            get {
                return ResourceManager.GetString("aul_event_GetDamage", resourceCulture);
            }
        }
        public static string aul_event_InputStateChanged {
            get {
                return ResourceManager.GetString("aul_event_InputStateChanged", resourceCulture);
            }
        }
        public static string aul_event_MadeShot {
            get {
                return ResourceManager.GetString("aul_event_MadeShot", resourceCulture);
            }
        }
        public static string aul_event_PlayerDestroyAul {
            get {
                return ResourceManager.GetString("aul_event_PlayerDestroyAul", resourceCulture);
            }
        }
        public static string aul_event_PlayerHitAul {
            get {
                return ResourceManager.GetString("aul_event_PlayerHitAul", resourceCulture);
            }
        }
        public static string aul_event_SuccessHitToEnemy {
            get {
                return ResourceManager.GetString("aul_event_SuccessHitToEnemy", resourceCulture);
            }
        }
        public static string aul_event_SuccessHitToTeamMate {
            get {
                return ResourceManager.GetString("aul_event_SuccessHitToTeamMate", resourceCulture);
            }
        }
        public static string aul_Inputs_First {
            get {
                return ResourceManager.GetString("aul_Inputs_First", resourceCulture);
            }
        }
        public static string aul_Inputs_Second {
            get {
                return ResourceManager.GetString("aul_Inputs_Second", resourceCulture);
            }
        }
        public static string aul_InputState_High {
            get {
                return ResourceManager.GetString("aul_InputState_High", resourceCulture);
            }
        }
        public static string aul_InputState_Low {
            get {
                return ResourceManager.GetString("aul_InputState_Low", resourceCulture);
            }
        }
        public static string aul_parameter_addValue {
            get {
                return ResourceManager.GetString("aul_parameter_addValue", resourceCulture);
            }
        }
        public static string aul_parameter_Damage {
            get {
                return ResourceManager.GetString("aul_parameter_Damage", resourceCulture);
            }
        }
        public static string aul_parameter_FirstOutputState {
            get {
                return ResourceManager.GetString("aul_parameter_FirstOutputState", resourceCulture);
            }
        }
        public static string aul_parameter_FourthOutputState {
            get {
                return ResourceManager.GetString("aul_parameter_FourthOutputState", resourceCulture);
            }
        }
        public static string aul_parameter_IrPower {
            get {
                return ResourceManager.GetString("aul_parameter_IrPower", resourceCulture);
            }
        }
        public static string aul_parameter_Killer {
            get {
                return ResourceManager.GetString("aul_parameter_Killer", resourceCulture);
            }
        }
        public static string aul_parameter_RGBBrightness {
            get {
                return ResourceManager.GetString("aul_parameter_RGBBrightness", resourceCulture);
            }
        }
        public static string aul_parameter_RGBColor {
            get {
                return ResourceManager.GetString("aul_parameter_RGBColor", resourceCulture);
            }
        }
        public static string aul_parameter_RGBFrequency {
            get {
                return ResourceManager.GetString("aul_parameter_RGBFrequency", resourceCulture);
            }
        }
        public static string aul_parameter_SecondOutputState {
            get {
                return ResourceManager.GetString("aul_parameter_SecondOutputState", resourceCulture);
            }
        }
        public static string aul_parameter_Sound {
            get {
                return ResourceManager.GetString("aul_parameter_Sound", resourceCulture);
            }
        }
        public static string aul_parameter_SoundVolume {
            get {
                return ResourceManager.GetString("aul_parameter_SoundVolume", resourceCulture);
            }
        }
        public static string aul_parameter_ThirdOutputState {
            get {
                return ResourceManager.GetString("aul_parameter_ThirdOutputState", resourceCulture);
            }
        }
        public static string aul_Target_Aul {
            get {
                return ResourceManager.GetString("aul_Target_Aul", resourceCulture);
            }
        }
        public static string aul_Target_Input {
            get {
                return ResourceManager.GetString("aul_Target_Input", resourceCulture);
            }
        }
        public static string aul_Target_InputState {
            get {
                return ResourceManager.GetString("aul_Target_InputState", resourceCulture);
            }
        }
        public static string aulInGame_deleteConfirmation {
            get {
                return ResourceManager.GetString("aulInGame_deleteConfirmation", resourceCulture);
            }
        }
        public static string aulInGame_deleteTitle {
            get {
                return ResourceManager.GetString("aulInGame_deleteTitle", resourceCulture);
            }
        }
        public static string aulNameStringFormat {
            get {
                return ResourceManager.GetString("aulNameStringFormat", resourceCulture);
            }
        }
        public static string baseNameStringFormat {
            get {
                return ResourceManager.GetString("baseNameStringFormat", resourceCulture);
            }
        }
        public static string command_SoundsLanguagePackConfig_Progress_ArenaSoundsConfigure {
            get {
                return ResourceManager.GetString("command_SoundsLanguagePackConfig_Progress_ArenaSoundsConfigure", resourceCulture);
            }
        }
        public static string command_SoundsLanguagePackConfig_Progress_BlastersSoundsConfigure {
            get {
                return ResourceManager.GetString("command_SoundsLanguagePackConfig_Progress_BlastersSoundsConfigure", resourceCulture);
            }
        }
        public static string command_SoundsLanguagePackConfig_Progress_GamebasesSoundsConfigure {
            get {
                return ResourceManager.GetString("command_SoundsLanguagePackConfig_Progress_GamebasesSoundsConfigure", resourceCulture);
            }
        }
        public static string commandEnqueueErrorDouble {
            get {
                return ResourceManager.GetString("commandEnqueueErrorDouble", resourceCulture);
            }
        }
        public static string commandEnqueueErrorNoDevice {
            get {
                return ResourceManager.GetString("commandEnqueueErrorNoDevice", resourceCulture);
            }
        }
        public static string copyright {
            get {
                return ResourceManager.GetString("copyright", resourceCulture);
            }
        }
        public static string coreErrorUnknownState {
            get {
                return ResourceManager.GetString("coreErrorUnknownState", resourceCulture);
            }
        }
        public static string counter_action_AddValue {
            get {
                return ResourceManager.GetString("counter_action_AddValue", resourceCulture);
            }
        }
        public static string counter_action_Run {
            get {
                return ResourceManager.GetString("counter_action_Run", resourceCulture);
            }
        }
        public static string counter_action_SetValue {
            get {
                return ResourceManager.GetString("counter_action_SetValue", resourceCulture);
            }
        }
        public static string counter_action_Stop {
            get {
                return ResourceManager.GetString("counter_action_Stop", resourceCulture);
            }
        }
        public static string counter_action_Switch {
            get {
                return ResourceManager.GetString("counter_action_Switch", resourceCulture);
            }
        }
        public static string counter_event_ValueChanged {
            get {
                return ResourceManager.GetString("counter_event_ValueChanged", resourceCulture);
            }
        }
        public static string counter_parameter_counter {
            get {
                return ResourceManager.GetString("counter_parameter_counter", resourceCulture);
            }
        }
        public static string counter_parameter_value {
            get {
                return ResourceManager.GetString("counter_parameter_value", resourceCulture);
            }
        }
        public static string Database {
            get {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        public static string DatabaseOverwrittenMessage {
            get {
                return ResourceManager.GetString("DatabaseOverwrittenMessage", resourceCulture);
            }
        }
        public static string DatabaseRestoreMessage {
            get {
                return ResourceManager.GetString("DatabaseRestoreMessage", resourceCulture);
            }
        }
        public static string DatabaseRestoreTitle {
            get {
                return ResourceManager.GetString("DatabaseRestoreTitle", resourceCulture);
            }
        }
        public static string Destroyer {
            get {
                return ResourceManager.GetString("Destroyer", resourceCulture);
            }
        }
        public static string Destroyer1 {
            get {
                return ResourceManager.GetString("Destroyer1", resourceCulture);
            }
        }
        public static string dialogDeviceGameSet_Title {
            get {
                return ResourceManager.GetString("dialogDeviceGameSet_Title", resourceCulture);
            }
        }
        public static string dialogGameSetChangeNumber_Message_Unavailable {
            get {
                return ResourceManager.GetString("dialogGameSetChangeNumber_Message_Unavailable", resourceCulture);
            }
        }
        public static string dialogQuestionGameOver {
            get {
                return ResourceManager.GetString("dialogQuestionGameOver", resourceCulture);
            }
        }
        public static string dialogTeamZoneBack {
            get {
                return ResourceManager.GetString("dialogTeamZoneBack", resourceCulture);
            }
        }
        public static string dialogTeamZoneBlaster {
            get {
                return ResourceManager.GetString("dialogTeamZoneBlaster", resourceCulture);
            }
        }
        public static string dialogTeamZoneLeft {
            get {
                return ResourceManager.GetString("dialogTeamZoneLeft", resourceCulture);
            }
        }
        public static string dialogTeamZoneRight {
            get {
                return ResourceManager.GetString("dialogTeamZoneRight", resourceCulture);
            }
        }
        public static string dialogUserSettings_ValidationPasswordChange_Question {
            get {
                return ResourceManager.GetString("dialogUserSettings_ValidationPasswordChange_Question", resourceCulture);
            }
        }
        public static string dialogUserSettings_ValidationPasswordChange_Title {
            get {
                return ResourceManager.GetString("dialogUserSettings_ValidationPasswordChange_Title", resourceCulture);
            }
        }
        public static string energiser_parameter_addValue {
            get {
                return ResourceManager.GetString("energiser_parameter_addValue", resourceCulture);
            }
        }
        public static string energiser_parameter_scaleValue {
            get {
                return ResourceManager.GetString("energiser_parameter_scaleValue", resourceCulture);
            }
        }
        public static string energizer_action_AddValue {
            get {
                return ResourceManager.GetString("energizer_action_AddValue", resourceCulture);
            }
        }
        public static string energizer_action_SetValue {
            get {
                return ResourceManager.GetString("energizer_action_SetValue", resourceCulture);
            }
        }
        public static string energizerNameStringFormat {
            get {
                return ResourceManager.GetString("energizerNameStringFormat", resourceCulture);
            }
        }
        public static string errorWindow_FilesFilter {
            get {
                return ResourceManager.GetString("errorWindow_FilesFilter", resourceCulture);
            }
        }
        public static string errorWindow_Progress_NoConnection {
            get {
                return ResourceManager.GetString("errorWindow_Progress_NoConnection", resourceCulture);
            }
        }
        public static string errorWindow_Progress_PrepareReport {
            get {
                return ResourceManager.GetString("errorWindow_Progress_PrepareReport", resourceCulture);
            }
        }
        public static string errorWindow_Progress_SavingReport {
            get {
                return ResourceManager.GetString("errorWindow_Progress_SavingReport", resourceCulture);
            }
        }
        public static string errorWindow_Progress_SendReport {
            get {
                return ResourceManager.GetString("errorWindow_Progress_SendReport", resourceCulture);
            }
        }
        public static string errorWindow_Progress_SuccessSavingReport {
            get {
                return ResourceManager.GetString("errorWindow_Progress_SuccessSavingReport", resourceCulture);
            }
        }
        public static string errorWindow_ReportSent {
            get {
                return ResourceManager.GetString("errorWindow_ReportSent", resourceCulture);
            }
        }
        public static string Facebook_SignOutMessage {
            get {
                return ResourceManager.GetString("Facebook_SignOutMessage", resourceCulture);
            }
        }
        public static string Facebook_SignOutTitle {
            get {
                return ResourceManager.GetString("Facebook_SignOutTitle", resourceCulture);
            }
        }
        public static string FeedbackMessageError {
            get {
                return ResourceManager.GetString("FeedbackMessageError", resourceCulture);
            }
        }
        public static string FeedbackMessageInvalidData {
            get {
                return ResourceManager.GetString("FeedbackMessageInvalidData", resourceCulture);
            }
        }
        public static string FeedbackMessageSuccess {
            get {
                return ResourceManager.GetString("FeedbackMessageSuccess", resourceCulture);
            }
        }
        public static string FeedbackTitle {
            get {
                return ResourceManager.GetString("FeedbackTitle", resourceCulture);
            }
        }
        public static string gameset_Action_Penalty {
            get {
                return ResourceManager.GetString("gameset_Action_Penalty", resourceCulture);
            }
        }
        public static string gamesetName01 {
            get {
                return ResourceManager.GetString("gamesetName01", resourceCulture);
            }
        }
        public static string gamesetName02 {
            get {
                return ResourceManager.GetString("gamesetName02", resourceCulture);
            }
        }
        public static string gamesetName03 {
            get {
                return ResourceManager.GetString("gamesetName03", resourceCulture);
            }
        }
        public static string gamesetName04 {
            get {
                return ResourceManager.GetString("gamesetName04", resourceCulture);
            }
        }
        public static string gamesetName05 {
            get {
                return ResourceManager.GetString("gamesetName05", resourceCulture);
            }
        }
        public static string gamesetName06 {
            get {
                return ResourceManager.GetString("gamesetName06", resourceCulture);
            }
        }
        public static string gamesetName07 {
            get {
                return ResourceManager.GetString("gamesetName07", resourceCulture);
            }
        }
        public static string gamesetName08 {
            get {
                return ResourceManager.GetString("gamesetName08", resourceCulture);
            }
        }
        public static string gamesetName09 {
            get {
                return ResourceManager.GetString("gamesetName09", resourceCulture);
            }
        }
        public static string gamesetName10 {
            get {
                return ResourceManager.GetString("gamesetName10", resourceCulture);
            }
        }
        public static string gamesetName11 {
            get {
                return ResourceManager.GetString("gamesetName11", resourceCulture);
            }
        }
        public static string gamesetName12 {
            get {
                return ResourceManager.GetString("gamesetName12", resourceCulture);
            }
        }
        public static string gamesetName13 {
            get {
                return ResourceManager.GetString("gamesetName13", resourceCulture);
            }
        }
        public static string gamesetName14 {
            get {
                return ResourceManager.GetString("gamesetName14", resourceCulture);
            }
        }
        public static string gamesetName15 {
            get {
                return ResourceManager.GetString("gamesetName15", resourceCulture);
            }
        }
        public static string gamesetName16 {
            get {
                return ResourceManager.GetString("gamesetName16", resourceCulture);
            }
        }
        public static string gamesetName17 {
            get {
                return ResourceManager.GetString("gamesetName17", resourceCulture);
            }
        }
        public static string gamesetName18 {
            get {
                return ResourceManager.GetString("gamesetName18", resourceCulture);
            }
        }
        public static string gamesetName19 {
            get {
                return ResourceManager.GetString("gamesetName19", resourceCulture);
            }
        }
        public static string gamesetName20 {
            get {
                return ResourceManager.GetString("gamesetName20", resourceCulture);
            }
        }
        public static string gamesetName21 {
            get {
                return ResourceManager.GetString("gamesetName21", resourceCulture);
            }
        }
        public static string gamesetName22 {
            get {
                return ResourceManager.GetString("gamesetName22", resourceCulture);
            }
        }
        public static string gamesetName23 {
            get {
                return ResourceManager.GetString("gamesetName23", resourceCulture);
            }
        }
        public static string gamesetName24 {
            get {
                return ResourceManager.GetString("gamesetName24", resourceCulture);
            }
        }
        public static string gamesetName25 {
            get {
                return ResourceManager.GetString("gamesetName25", resourceCulture);
            }
        }
        public static string gamesetName26 {
            get {
                return ResourceManager.GetString("gamesetName26", resourceCulture);
            }
        }
        public static string gamesetName27 {
            get {
                return ResourceManager.GetString("gamesetName27", resourceCulture);
            }
        }
        public static string gamesetName28 {
            get {
                return ResourceManager.GetString("gamesetName28", resourceCulture);
            }
        }
        public static string gamesetName29 {
            get {
                return ResourceManager.GetString("gamesetName29", resourceCulture);
            }
        }
        public static string gamesetName30 {
            get {
                return ResourceManager.GetString("gamesetName30", resourceCulture);
            }
        }
        public static string gamesetName31 {
            get {
                return ResourceManager.GetString("gamesetName31", resourceCulture);
            }
        }
        public static string gamesetName32 {
            get {
                return ResourceManager.GetString("gamesetName32", resourceCulture);
            }
        }
        public static string gamesetName33 {
            get {
                return ResourceManager.GetString("gamesetName33", resourceCulture);
            }
        }
        public static string gamesetName34 {
            get {
                return ResourceManager.GetString("gamesetName34", resourceCulture);
            }
        }
        public static string gamesetName35 {
            get {
                return ResourceManager.GetString("gamesetName35", resourceCulture);
            }
        }
        public static string gamesetName36 {
            get {
                return ResourceManager.GetString("gamesetName36", resourceCulture);
            }
        }
        public static string gamesetName37 {
            get {
                return ResourceManager.GetString("gamesetName37", resourceCulture);
            }
        }
        public static string gamesetName38 {
            get {
                return ResourceManager.GetString("gamesetName38", resourceCulture);
            }
        }
        public static string gamesetName39 {
            get {
                return ResourceManager.GetString("gamesetName39", resourceCulture);
            }
        }
        public static string gamesetName40 {
            get {
                return ResourceManager.GetString("gamesetName40", resourceCulture);
            }
        }
        public static string gamesetName41 {
            get {
                return ResourceManager.GetString("gamesetName41", resourceCulture);
            }
        }
        public static string gamesetName42 {
            get {
                return ResourceManager.GetString("gamesetName42", resourceCulture);
            }
        }
        public static string gamesetName43 {
            get {
                return ResourceManager.GetString("gamesetName43", resourceCulture);
            }
        }
        public static string gamesetName44 {
            get {
                return ResourceManager.GetString("gamesetName44", resourceCulture);
            }
        }
        public static string gamesetName45 {
            get {
                return ResourceManager.GetString("gamesetName45", resourceCulture);
            }
        }
        public static string gamesetName46 {
            get {
                return ResourceManager.GetString("gamesetName46", resourceCulture);
            }
        }
        public static string gamesetName47 {
            get {
                return ResourceManager.GetString("gamesetName47", resourceCulture);
            }
        }
        public static string gamesetName48 {
            get {
                return ResourceManager.GetString("gamesetName48", resourceCulture);
            }
        }
        public static string gamesetName49 {
            get {
                return ResourceManager.GetString("gamesetName49", resourceCulture);
            }
        }
        public static string gamesetName50 {
            get {
                return ResourceManager.GetString("gamesetName50", resourceCulture);
            }
        }
        public static string gamesetName51 {
            get {
                return ResourceManager.GetString("gamesetName51", resourceCulture);
            }
        }
        public static string gamesetName52 {
            get {
                return ResourceManager.GetString("gamesetName52", resourceCulture);
            }
        }
        public static string gamesetName53 {
            get {
                return ResourceManager.GetString("gamesetName53", resourceCulture);
            }
        }
        public static string gamesetName54 {
            get {
                return ResourceManager.GetString("gamesetName54", resourceCulture);
            }
        }
        public static string gamesetName55 {
            get {
                return ResourceManager.GetString("gamesetName55", resourceCulture);
            }
        }
        public static string healthPoints_1 {
            get {
                return ResourceManager.GetString("healthPoints_1", resourceCulture);
            }
        }
        public static string healthPoints_10 {
            get {
                return ResourceManager.GetString("healthPoints_10", resourceCulture);
            }
        }
        public static string healthPoints_15 {
            get {
                return ResourceManager.GetString("healthPoints_15", resourceCulture);
            }
        }
        public static string healthPoints_5 {
            get {
                return ResourceManager.GetString("healthPoints_5", resourceCulture);
            }
        }
        public static string immediately {
            get {
                return ResourceManager.GetString("immediately", resourceCulture);
            }
        }
        public static string Invader {
            get {
                return ResourceManager.GetString("Invader", resourceCulture);
            }
        }
        public static string Invader1 {
            get {
                return ResourceManager.GetString("Invader1", resourceCulture);
            }
        }
        public static string Invulnerable {
            get {
                return ResourceManager.GetString("Invulnerable", resourceCulture);
            }
        }
        public static string Invulnerable1 {
            get {
                return ResourceManager.GetString("Invulnerable1", resourceCulture);
            }
        }
        public static string itag_action_SetTag {
            get {
                return ResourceManager.GetString("itag_action_SetTag", resourceCulture);
            }
        }
        public static string itag_action_SetTagRandomOrder {
            get {
                return ResourceManager.GetString("itag_action_SetTagRandomOrder", resourceCulture);
            }
        }
        public static string itag_parameter_tag {
            get {
                return ResourceManager.GetString("itag_parameter_tag", resourceCulture);
            }
        }
        public static string Kamikadze {
            get {
                return ResourceManager.GetString("Kamikadze", resourceCulture);
            }
        }
        public static string Kamikadze1 {
            get {
                return ResourceManager.GetString("Kamikadze1", resourceCulture);
            }
        }
        public static string logNetAdapterErrorAnswerHandling {
            get {
                return ResourceManager.GetString("logNetAdapterErrorAnswerHandling", resourceCulture);
            }
        }
        public static string logNetAdapterErrorSendCommand {
            get {
                return ResourceManager.GetString("logNetAdapterErrorSendCommand", resourceCulture);
            }
        }
        public static string logSoundListUpdateError {
            get {
                return ResourceManager.GetString("logSoundListUpdateError", resourceCulture);
            }
        }
        public static string LooseCannon {
            get {
                return ResourceManager.GetString("LooseCannon", resourceCulture);
            }
        }
        public static string LooseCannon1 {
            get {
                return ResourceManager.GetString("LooseCannon1", resourceCulture);
            }
        }
        public static string menu_aul_1 {
            get {
                return ResourceManager.GetString("menu_aul_1", resourceCulture);
            }
        }
        public static string menu_aul_2 {
            get {
                return ResourceManager.GetString("menu_aul_2", resourceCulture);
            }
        }
        public static string menu_aul_3 {
            get {
                return ResourceManager.GetString("menu_aul_3", resourceCulture);
            }
        }
        public static string menu_aul_4 {
            get {
                return ResourceManager.GetString("menu_aul_4", resourceCulture);
            }
        }
        public static string menu_en_1 {
            get {
                return ResourceManager.GetString("menu_en_1", resourceCulture);
            }
        }
        public static string menu_en_2 {
            get {
                return ResourceManager.GetString("menu_en_2", resourceCulture);
            }
        }
        public static string menu_tur_1 {
            get {
                return ResourceManager.GetString("menu_tur_1", resourceCulture);
            }
        }
        public static string menuConnectionAul {
            get {
                return ResourceManager.GetString("menuConnectionAul", resourceCulture);
            }
        }
        public static string menuConnectionEnergizer {
            get {
                return ResourceManager.GetString("menuConnectionEnergizer", resourceCulture);
            }
        }
        public static string messageImport {
            get {
                return ResourceManager.GetString("messageImport", resourceCulture);
            }
        }
        public static string messageImportFailed {
            get {
                return ResourceManager.GetString("messageImportFailed", resourceCulture);
            }
        }
        public static string messageLanguage {
            get {
                return ResourceManager.GetString("messageLanguage", resourceCulture);
            }
        }
        public static string Pacifist {
            get {
                return ResourceManager.GetString("Pacifist", resourceCulture);
            }
        }
        public static string Pacifist1 {
            get {
                return ResourceManager.GetString("Pacifist1", resourceCulture);
            }
        }
        public static string pageSettingsLanguageBulgarian {
            get {
                return ResourceManager.GetString("pageSettingsLanguageBulgarian", resourceCulture);
            }
        }
        public static string pageSettingsLanguageEnglish {
            get {
                return ResourceManager.GetString("pageSettingsLanguageEnglish", resourceCulture);
            }
        }
        public static string pageSettingsLanguageRussian {
            get {
                return ResourceManager.GetString("pageSettingsLanguageRussian", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration_Day {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration_Day", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration_Hour {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration_Hour", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration_Month {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration_Month", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration_Week {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration_Week", resourceCulture);
            }
        }
        public static string pageStatistics_AvgDuration_Year {
            get {
                return ResourceManager.GetString("pageStatistics_AvgDuration_Year", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains_Day {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains_Day", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains_Hour {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains_Hour", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains_Month {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains_Month", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains_Week {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains_Week", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGains_Year {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGains_Year", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames_Day {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames_Day", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames_Hour {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames_Hour", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames_Month {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames_Month", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames_Week {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames_Week", resourceCulture);
            }
        }
        public static string pageStatistics_AvgGames_Year {
            get {
                return ResourceManager.GetString("pageStatistics_AvgGames_Year", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers_Day {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers_Day", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers_Hour {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers_Hour", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers_Month {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers_Month", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers_Week {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers_Week", resourceCulture);
            }
        }
        public static string pageStatistics_AvgPlayers_Year {
            get {
                return ResourceManager.GetString("pageStatistics_AvgPlayers_Year", resourceCulture);
            }
        }
        public static string pageUsers_ValidationUserRemove_Question {
            get {
                return ResourceManager.GetString("pageUsers_ValidationUserRemove_Question", resourceCulture);
            }
        }
        public static string pageUsers_ValidationUserRemove_Title {
            get {
                return ResourceManager.GetString("pageUsers_ValidationUserRemove_Title", resourceCulture);
            }
        }
        public static string passwordError_CantBeNull {
            get {
                return ResourceManager.GetString("passwordError_CantBeNull", resourceCulture);
            }
        }
        public static string passwordError_NotEqual {
            get {
                return ResourceManager.GetString("passwordError_NotEqual", resourceCulture);
            }
        }
        public static string player_State_Death {
            get {
                return ResourceManager.GetString("player_State_Death", resourceCulture);
            }
        }
        public static string player_State_Normal {
            get {
                return ResourceManager.GetString("player_State_Normal", resourceCulture);
            }
        }
        public static string PopularScenarios {
            get {
                return ResourceManager.GetString("PopularScenarios", resourceCulture);
            }
        }
        public static string print_TableAccuracy {
            get {
                return ResourceManager.GetString("print_TableAccuracy", resourceCulture);
            }
        }
        public static string print_TableCaptures {
            get {
                return ResourceManager.GetString("print_TableCaptures", resourceCulture);
            }
        }
        public static string print_TableDeaths {
            get {
                return ResourceManager.GetString("print_TableDeaths", resourceCulture);
            }
        }
        public static string print_TableHits {
            get {
                return ResourceManager.GetString("print_TableHits", resourceCulture);
            }
        }
        public static string print_TableKills {
            get {
                return ResourceManager.GetString("print_TableKills", resourceCulture);
            }
        }
        public static string print_TablePlayerName {
            get {
                return ResourceManager.GetString("print_TablePlayerName", resourceCulture);
            }
        }
        public static string print_TableRating {
            get {
                return ResourceManager.GetString("print_TableRating", resourceCulture);
            }
        }
        public static string print_TableShoots {
            get {
                return ResourceManager.GetString("print_TableShoots", resourceCulture);
            }
        }
        public static string printRoundDuration {
            get {
                return ResourceManager.GetString("printRoundDuration", resourceCulture);
            }
        }
        public static string printScriptName {
            get {
                return ResourceManager.GetString("printScriptName", resourceCulture);
            }
        }
        public static string printTeamNameAndRating {
            get {
                return ResourceManager.GetString("printTeamNameAndRating", resourceCulture);
            }
        }
        public static string questionPrintStatistics {
            get {
                return ResourceManager.GetString("questionPrintStatistics", resourceCulture);
            }
        }
        public static string rating_Tiile {
            get {
                return ResourceManager.GetString("rating_Tiile", resourceCulture);
            }
        }
        public static string Researcher {
            get {
                return ResourceManager.GetString("Researcher", resourceCulture);
            }
        }
        public static string Researcher1 {
            get {
                return ResourceManager.GetString("Researcher1", resourceCulture);
            }
        }
        public static string Scenarios {
            get {
                return ResourceManager.GetString("Scenarios", resourceCulture);
            }
        }
        public static string ScenariosOverwrittenMessage {
            get {
                return ResourceManager.GetString("ScenariosOverwrittenMessage", resourceCulture);
            }
        }
        public static string ScenariosRestoreMessage {
            get {
                return ResourceManager.GetString("ScenariosRestoreMessage", resourceCulture);
            }
        }
        public static string ScenariosRestoreTitle {
            get {
                return ResourceManager.GetString("ScenariosRestoreTitle", resourceCulture);
            }
        }
        public static string screenTypeInfo {
            get {
                return ResourceManager.GetString("screenTypeInfo", resourceCulture);
            }
        }
        public static string screenTypeNone {
            get {
                return ResourceManager.GetString("screenTypeNone", resourceCulture);
            }
        }
        public static string screenTypePreviousGame {
            get {
                return ResourceManager.GetString("screenTypePreviousGame", resourceCulture);
            }
        }
        public static string script_action_AddRating {
            get {
                return ResourceManager.GetString("script_action_AddRating", resourceCulture);
            }
        }
        public static string script_action_ChangeTeam {
            get {
                return ResourceManager.GetString("script_action_ChangeTeam", resourceCulture);
            }
        }
        public static string script_action_FinishGame {
            get {
                return ResourceManager.GetString("script_action_FinishGame", resourceCulture);
            }
        }
        public static string script_action_GameSettings {
            get {
                return ResourceManager.GetString("script_action_GameSettings", resourceCulture);
            }
        }
        public static string script_action_RestoreGameSettings {
            get {
                return ResourceManager.GetString("script_action_RestoreGameSettings", resourceCulture);
            }
        }
        public static string script_action_RestoreTeam {
            get {
                return ResourceManager.GetString("script_action_RestoreTeam", resourceCulture);
            }
        }
        public static string script_action_RoundStart {
            get {
                return ResourceManager.GetString("script_action_RoundStart", resourceCulture);
            }
        }
        public static string script_action_RoundStop {
            get {
                return ResourceManager.GetString("script_action_RoundStop", resourceCulture);
            }
        }
        public static string script_action_StopGame {
            get {
                return ResourceManager.GetString("script_action_StopGame", resourceCulture);
            }
        }
        public static string script_event_CountdownFinished {
            get {
                return ResourceManager.GetString("script_event_CountdownFinished", resourceCulture);
            }
        }
        public static string script_event_CountdownStarted {
            get {
                return ResourceManager.GetString("script_event_CountdownStarted", resourceCulture);
            }
        }
        public static string script_event_GameFinished {
            get {
                return ResourceManager.GetString("script_event_GameFinished", resourceCulture);
            }
        }
        public static string script_event_GameLeaderChanged {
            get {
                return ResourceManager.GetString("script_event_GameLeaderChanged", resourceCulture);
            }
        }
        public static string script_event_GameRoundFinished {
            get {
                return ResourceManager.GetString("script_event_GameRoundFinished", resourceCulture);
            }
        }
        public static string script_event_GameRoundStarted {
            get {
                return ResourceManager.GetString("script_event_GameRoundStarted", resourceCulture);
            }
        }
        public static string script_event_GameStarted {
            get {
                return ResourceManager.GetString("script_event_GameStarted", resourceCulture);
            }
        }
        public static string script_event_GameTimeIsUp {
            get {
                return ResourceManager.GetString("script_event_GameTimeIsUp", resourceCulture);
            }
        }
        public static string script_event_PlayerAddedToGame {
            get {
                return ResourceManager.GetString("script_event_PlayerAddedToGame", resourceCulture);
            }
        }
        public static string script_event_PlayerDamaged {
            get {
                return ResourceManager.GetString("script_event_PlayerDamaged", resourceCulture);
            }
        }
        public static string script_event_PlayerDied {
            get {
                return ResourceManager.GetString("script_event_PlayerDied", resourceCulture);
            }
        }
        public static string script_event_PlayerHit {
            get {
                return ResourceManager.GetString("script_event_PlayerHit", resourceCulture);
            }
        }
        public static string script_event_PlayerKill {
            get {
                return ResourceManager.GetString("script_event_PlayerKill", resourceCulture);
            }
        }
        public static string script_event_PlayerRatingChanged {
            get {
                return ResourceManager.GetString("script_event_PlayerRatingChanged", resourceCulture);
            }
        }
        public static string script_event_PlayerRemovedFromGame {
            get {
                return ResourceManager.GetString("script_event_PlayerRemovedFromGame", resourceCulture);
            }
        }
        public static string script_event_PlayerRevival {
            get {
                return ResourceManager.GetString("script_event_PlayerRevival", resourceCulture);
            }
        }
        public static string script_event_PlayerShot {
            get {
                return ResourceManager.GetString("script_event_PlayerShot", resourceCulture);
            }
        }
        public static string script_event_TeamPlayerAdded {
            get {
                return ResourceManager.GetString("script_event_TeamPlayerAdded", resourceCulture);
            }
        }
        public static string script_event_TeamPlayerRemoved {
            get {
                return ResourceManager.GetString("script_event_TeamPlayerRemoved", resourceCulture);
            }
        }
        public static string script_parameter_damagedColor {
            get {
                return ResourceManager.GetString("script_parameter_damagedColor", resourceCulture);
            }
        }
        public static string script_parameter_damagedFrequency {
            get {
                return ResourceManager.GetString("script_parameter_damagedFrequency", resourceCulture);
            }
        }
        public static string script_parameter_damageFromEnemyBack {
            get {
                return ResourceManager.GetString("script_parameter_damageFromEnemyBack", resourceCulture);
            }
        }
        public static string script_parameter_damageFromEnemyBlaster {
            get {
                return ResourceManager.GetString("script_parameter_damageFromEnemyBlaster", resourceCulture);
            }
        }
        public static string script_parameter_damageFromEnemyLeft {
            get {
                return ResourceManager.GetString("script_parameter_damageFromEnemyLeft", resourceCulture);
            }
        }
        public static string script_parameter_damageFromEnemyRight {
            get {
                return ResourceManager.GetString("script_parameter_damageFromEnemyRight", resourceCulture);
            }
        }
        public static string script_parameter_deathColor {
            get {
                return ResourceManager.GetString("script_parameter_deathColor", resourceCulture);
            }
        }
        public static string script_parameter_deathFrequency {
            get {
                return ResourceManager.GetString("script_parameter_deathFrequency", resourceCulture);
            }
        }
        public static string script_parameter_delay {
            get {
                return ResourceManager.GetString("script_parameter_delay", resourceCulture);
            }
        }
        public static string script_parameter_frequency {
            get {
                return ResourceManager.GetString("script_parameter_frequency", resourceCulture);
            }
        }
        public static string script_parameter_frequency_stop {
            get {
                return ResourceManager.GetString("script_parameter_frequency_stop", resourceCulture);
            }
        }
        public static string script_parameter_glowTime {
            get {
                return ResourceManager.GetString("script_parameter_glowTime", resourceCulture);
            }
        }
        public static string script_parameter_healthPoints {
            get {
                return ResourceManager.GetString("script_parameter_healthPoints", resourceCulture);
            }
        }
        public static string script_parameter_rating {
            get {
                return ResourceManager.GetString("script_parameter_rating", resourceCulture);
            }
        }
        public static string script_parameter_repeat {
            get {
                return ResourceManager.GetString("script_parameter_repeat", resourceCulture);
            }
        }
        public static string script_parameter_soundEventType {
            get {
                return ResourceManager.GetString("script_parameter_soundEventType", resourceCulture);
            }
        }
        public static string script_parameter_soundFile {
            get {
                return ResourceManager.GetString("script_parameter_soundFile", resourceCulture);
            }
        }
        public static string script_parameter_soundType {
            get {
                return ResourceManager.GetString("script_parameter_soundType", resourceCulture);
            }
        }
        public static string script_parameter_soundVolume {
            get {
                return ResourceManager.GetString("script_parameter_soundVolume", resourceCulture);
            }
        }
        public static string script_parameter_team {
            get {
                return ResourceManager.GetString("script_parameter_team", resourceCulture);
            }
        }
        public static string script_parameter_teamColor {
            get {
                return ResourceManager.GetString("script_parameter_teamColor", resourceCulture);
            }
        }
        public static string script_parameter_teamColor_stop {
            get {
                return ResourceManager.GetString("script_parameter_teamColor_stop", resourceCulture);
            }
        }
        public static string script_parameter_timeBetweenShots {
            get {
                return ResourceManager.GetString("script_parameter_timeBetweenShots", resourceCulture);
            }
        }
        public static string script_parameter_timeRevival {
            get {
                return ResourceManager.GetString("script_parameter_timeRevival", resourceCulture);
            }
        }
        public static string script_parameter_timeShock {
            get {
                return ResourceManager.GetString("script_parameter_timeShock", resourceCulture);
            }
        }
        public static string script_parameter_timeUnbreakable {
            get {
                return ResourceManager.GetString("script_parameter_timeUnbreakable", resourceCulture);
            }
        }
        public static string script_RemoveConfirmation {
            get {
                return ResourceManager.GetString("script_RemoveConfirmation", resourceCulture);
            }
        }
        public static string script_RemoveTitle {
            get {
                return ResourceManager.GetString("script_RemoveTitle", resourceCulture);
            }
        }
        public static string scripts_Target_AliveCount {
            get {
                return ResourceManager.GetString("scripts_Target_AliveCount", resourceCulture);
            }
        }
        public static string scripts_Target_Count {
            get {
                return ResourceManager.GetString("scripts_Target_Count", resourceCulture);
            }
        }
        public static string scripts_Target_Counter {
            get {
                return ResourceManager.GetString("scripts_Target_Counter", resourceCulture);
            }
        }
        public static string scripts_Target_CounterValue {
            get {
                return ResourceManager.GetString("scripts_Target_CounterValue", resourceCulture);
            }
        }
        public static string scripts_Target_Game {
            get {
                return ResourceManager.GetString("scripts_Target_Game", resourceCulture);
            }
        }
        public static string scripts_Target_Health {
            get {
                return ResourceManager.GetString("scripts_Target_Health", resourceCulture);
            }
        }
        public static string scripts_Target_Leader {
            get {
                return ResourceManager.GetString("scripts_Target_Leader", resourceCulture);
            }
        }
        public static string scripts_Target_Leader_Team {
            get {
                return ResourceManager.GetString("scripts_Target_Leader_Team", resourceCulture);
            }
        }
        public static string scripts_Target_Player {
            get {
                return ResourceManager.GetString("scripts_Target_Player", resourceCulture);
            }
        }
        public static string scripts_Target_Players {
            get {
                return ResourceManager.GetString("scripts_Target_Players", resourceCulture);
            }
        }
        public static string scripts_Target_PlayerState {
            get {
                return ResourceManager.GetString("scripts_Target_PlayerState", resourceCulture);
            }
        }
        public static string scripts_Target_PreviousLeader {
            get {
                return ResourceManager.GetString("scripts_Target_PreviousLeader", resourceCulture);
            }
        }
        public static string scripts_Target_Random {
            get {
                return ResourceManager.GetString("scripts_Target_Random", resourceCulture);
            }
        }
        public static string scripts_Target_Rival {
            get {
                return ResourceManager.GetString("scripts_Target_Rival", resourceCulture);
            }
        }
        public static string scripts_Target_SelectedByTag {
            get {
                return ResourceManager.GetString("scripts_Target_SelectedByTag", resourceCulture);
            }
        }
        public static string scripts_Target_Tag {
            get {
                return ResourceManager.GetString("scripts_Target_Tag", resourceCulture);
            }
        }
        public static string scripts_Target_Team {
            get {
                return ResourceManager.GetString("scripts_Target_Team", resourceCulture);
            }
        }
        public static string scripts_Target_Teams {
            get {
                return ResourceManager.GetString("scripts_Target_Teams", resourceCulture);
            }
        }
        public static string scripts_Target_Zone {
            get {
                return ResourceManager.GetString("scripts_Target_Zone", resourceCulture);
            }
        }
        public static string scriptStartCountdown {
            get {
                return ResourceManager.GetString("scriptStartCountdown", resourceCulture);
            }
        }
        public static string scriptStartErrorAulNotFound {
            get {
                return ResourceManager.GetString("scriptStartErrorAulNotFound", resourceCulture);
            }
        }
        public static string scriptStartErrorAulNotSelected {
            get {
                return ResourceManager.GetString("scriptStartErrorAulNotSelected", resourceCulture);
            }
        }
        public static string scriptStartGameSettings {
            get {
                return ResourceManager.GetString("scriptStartGameSettings", resourceCulture);
            }
        }
        public static string scriptStartHardwareSettings {
            get {
                return ResourceManager.GetString("scriptStartHardwareSettings", resourceCulture);
            }
        }
        public static string scriptNotConfigured {
            get {
                return ResourceManager.GetString("scriptNotConfigured", resourceCulture);
            }
        }
        public static string scriptStartRunScript {
            get {
                return ResourceManager.GetString("scriptStartRunScript", resourceCulture);
            }
        }
        public static string sharing_Question {
            get {
                return ResourceManager.GetString("sharing_Question", resourceCulture);
            }
        }
        public static string Sleepyhead {
            get {
                return ResourceManager.GetString("Sleepyhead", resourceCulture);
            }
        }
        public static string Sleepyhead1 {
            get {
                return ResourceManager.GetString("Sleepyhead1", resourceCulture);
            }
        }
        public static string Sniper {
            get {
                return ResourceManager.GetString("Sniper", resourceCulture);
            }
        }
        public static string Sniper1 {
            get {
                return ResourceManager.GetString("Sniper1", resourceCulture);
            }
        }
        public static string sound_type_background {
            get {
                return ResourceManager.GetString("sound_type_background", resourceCulture);
            }
        }
        public static string sound_type_event {
            get {
                return ResourceManager.GetString("sound_type_event", resourceCulture);
            }
        }
        public static string soundEventType0 {
            get {
                return ResourceManager.GetString("soundEventType0", resourceCulture);
            }
        }
        public static string soundEventType1 {
            get {
                return ResourceManager.GetString("soundEventType1", resourceCulture);
            }
        }
        public static string soundEventType10 {
            get {
                return ResourceManager.GetString("soundEventType10", resourceCulture);
            }
        }
        public static string soundEventType2 {
            get {
                return ResourceManager.GetString("soundEventType2", resourceCulture);
            }
        }
        public static string soundEventType3 {
            get {
                return ResourceManager.GetString("soundEventType3", resourceCulture);
            }
        }
        public static string soundEventType4 {
            get {
                return ResourceManager.GetString("soundEventType4", resourceCulture);
            }
        }
        public static string soundEventType5 {
            get {
                return ResourceManager.GetString("soundEventType5", resourceCulture);
            }
        }
        public static string soundEventType6 {
            get {
                return ResourceManager.GetString("soundEventType6", resourceCulture);
            }
        }
        public static string soundEventType7 {
            get {
                return ResourceManager.GetString("soundEventType7", resourceCulture);
            }
        }
        public static string soundEventType8 {
            get {
                return ResourceManager.GetString("soundEventType8", resourceCulture);
            }
        }
        public static string soundEventType9 {
            get {
                return ResourceManager.GetString("soundEventType9", resourceCulture);
            }
        }
        public static string soundListUpdate_Erase {
            get {
                return ResourceManager.GetString("soundListUpdate_Erase", resourceCulture);
            }
        }
        public static string soundListUpdate_ErrorOnClear {
            get {
                return ResourceManager.GetString("soundListUpdate_ErrorOnClear", resourceCulture);
            }
        }
        public static string soundListUpdate_ErrorOnWrite {
            get {
                return ResourceManager.GetString("soundListUpdate_ErrorOnWrite", resourceCulture);
            }
        }
        public static string soundListUpdate_Prepare {
            get {
                return ResourceManager.GetString("soundListUpdate_Prepare", resourceCulture);
            }
        }
        public static string soundListUpdate_Reload {
            get {
                return ResourceManager.GetString("soundListUpdate_Reload", resourceCulture);
            }
        }
        public static string soundListUpdate_Update {
            get {
                return ResourceManager.GetString("soundListUpdate_Update", resourceCulture);
            }
        }
        public static string success {
            get {
                return ResourceManager.GetString("success", resourceCulture);
            }
        }
        public static string success_message {
            get {
                return ResourceManager.GetString("success_message", resourceCulture);
            }
        }
        public static string switchOff {
            get {
                return ResourceManager.GetString("switchOff", resourceCulture);
            }
        }
        public static string switchOffPart {
            get {
                return ResourceManager.GetString("switchOffPart", resourceCulture);
            }
        }
        public static string teamColor_Aqua {
            get {
                return ResourceManager.GetString("teamColor_Aqua", resourceCulture);
            }
        }
        public static string teamColor_Blue {
            get {
                return ResourceManager.GetString("teamColor_Blue", resourceCulture);
            }
        }
        public static string teamColor_Fuchsia {
            get {
                return ResourceManager.GetString("teamColor_Fuchsia", resourceCulture);
            }
        }
        public static string teamColor_Green {
            get {
                return ResourceManager.GetString("teamColor_Green", resourceCulture);
            }
        }
        public static string teamColor_Lime {
            get {
                return ResourceManager.GetString("teamColor_Lime", resourceCulture);
            }
        }
        public static string teamColor_Orange {
            get {
                return ResourceManager.GetString("teamColor_Orange", resourceCulture);
            }
        }
        public static string teamColor_Pervenche {
            get {
                return ResourceManager.GetString("teamColor_Pervenche", resourceCulture);
            }
        }
        public static string teamColor_Red {
            get {
                return ResourceManager.GetString("teamColor_Red", resourceCulture);
            }
        }
        public static string teamColor_White {
            get {
                return ResourceManager.GetString("teamColor_White", resourceCulture);
            }
        }
        public static string teamColor_Yellow {
            get {
                return ResourceManager.GetString("teamColor_Yellow", resourceCulture);
            }
        }
        public static string teamCount {
            get {
                return ResourceManager.GetString("teamCount", resourceCulture);
            }
        }
        public static string TechnicalScenarios {
            get {
                return ResourceManager.GetString("TechnicalScenarios", resourceCulture);
            }
        }
        public static string time_minAndSec {
            get {
                return ResourceManager.GetString("time_minAndSec", resourceCulture);
            }
        }
        public static string time_sec {
            get {
                return ResourceManager.GetString("time_sec", resourceCulture);
            }
        }
        public static string timeRevivalStringFormat {
            get {
                return ResourceManager.GetString("timeRevivalStringFormat", resourceCulture);
            }
        }
        public static string timeShockStringFormat {
            get {
                return ResourceManager.GetString("timeShockStringFormat", resourceCulture);
            }
        }
        public static string timeSpanNullValue {
            get {
                return ResourceManager.GetString("timeSpanNullValue", resourceCulture);
            }
        }
        public static string timeSpanStringFormat {
            get {
                return ResourceManager.GetString("timeSpanStringFormat", resourceCulture);
            }
        }
        public static string timeUnbreakableStringFormat {
            get {
                return ResourceManager.GetString("timeUnbreakableStringFormat", resourceCulture);
            }
        }
        public static string userName_AlreadyExists {
            get {
                return ResourceManager.GetString("userName_AlreadyExists", resourceCulture);
            }
        }
        public static string userName_EnterUserName {
            get {
                return ResourceManager.GetString("userName_EnterUserName", resourceCulture);
            }
        }
        public static string Warrior {
            get {
                return ResourceManager.GetString("Warrior", resourceCulture);
            }
        }
        public static string Warrior1 {
            get {
                return ResourceManager.GetString("Warrior1", resourceCulture);
            }
        }
        public static string wrong {
            get {
                return ResourceManager.GetString("wrong", resourceCulture);
            }
        }
    }
}
