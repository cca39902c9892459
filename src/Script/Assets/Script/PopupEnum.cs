    // ポップアップで押されたボタン
    public enum POPUP_STATE
    {
        /// <summary>
        /// None is the zero member here and in the two enums below, so it is the value of any field
        /// of these types that is left unassigned.
        /// </summary>
        None,
        Ok,
        Cancle,
        Close,
    }

    // ポップアップの種類
    public enum POPUP_TYPE
    {
        None,
        Ok,
        OkCancle,
        OkCancleClose,
        Difficulty,
        NoButton,
        Loading,
    }

    // ポップアップを閉じた後のイベント
    public enum POPUP_EVENT
    {
        None,
        MainStageLevelSelect,
        MainStageCharTouch,
        MainStageThemeTouch,
        MainStageShopTouch,
    }
