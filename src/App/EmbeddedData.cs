using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// The program's embedded numbers (loop bounds, indices, sizes, delays, view states, page
    /// modes, error codes and resource ids), one table keyed by offset.
    /// </summary>
    internal static class EmbeddedData
    {
        static readonly Dictionary<int, double> Table = new Dictionary<int, double>
        {
            // AssetCache: loop start and step, text extension count and slots
            [0] = 0, [4] = 1, [8] = 2, [12] = 0, [16] = 1,
            // ScriptPlayer: the two image steps (front, shrink, alpha) and the named sound
            [32] = 1, [36] = 0, [40] = 1.0, [44] = 0, [48] = 1, [52] = 0.6,
            [56] = 0, [60] = 0.8,
            // ScriptPlayer.GetVisibleText: start, hidden marker '*', not found, cut offsets
            [80] = 0, [84] = '*', [88] = -1, [92] = 0, [96] = 0, [100] = 1,
            // ResponseException: message chain to ErrorCode, the general code, ApiResponse default
            [920] = 1, [924] = 2, [928] = 3, [932] = 4, [936] = 5, [940] = 6, [944] = 7,
            [948] = 8, [952] = 9, [956] = 10, [960] = 11, [964] = 12, [968] = 13, [972] = 14,
            [976] = 15, [980] = 16, [984] = 17, [988] = 18, [992] = 19, [996] = 20, [1000] = 21,
            [1004] = 0, [1008] = 0,
            // MainActivity.PanelViews: count and slots
            [1240] = 14, [1244] = 0, [1248] = 1, [1252] = 2, [1256] = 3, [1260] = 4, [1264] = 5,
            [1268] = 6, [1272] = 7, [1276] = 8, [1280] = 9, [1284] = 10, [1288] = 11, [1292] = 12,
            [1296] = 13,
            // MainActivity.KeyButtons: count and slots
            [1300] = 4, [1304] = 0, [1308] = 1, [1312] = 2, [1316] = 3,
            // Resource.Layout.main; immersive system UI flags
            [1320] = 2130903040, [1336] = 5894,
            // LayoutGameBoard: shares of the screen
            [1344] = 1, [1348] = 2, [1352] = 3, [1356] = 4, [1360] = 9, [1364] = 10,
            [1368] = 9, [1372] = 10, [1376] = 12, [1380] = 10, [1384] = 2, [1388] = 2,
            [1392] = 20, [1396] = 1, [1400] = 2, [1404] = 10, [1408] = 4,
            // ResetInputs: option radio defaults
            [1416] = 1, [1420] = 0, [1424] = 0,
            // OnContinueClicked: level music looping and volume
            [2300] = 1, [2304] = 0.4,
            // ScriptPlayer: pause after speech, choice failed, end element, end of children
            [2560] = 300, [2588] = 0, [2592] = 1, [2616] = 1,
            // ScriptPlayer.SpeakAsync: first prefix length, delay, step
            [2676] = 1, [2680] = 20, [2692] = 1,
            // SaveAccountNameAsync: delay before HideBusy, delay before a new attempt
            [3368] = 500, [3420] = 1000,
            // Prompts: rating throttle in days, delays, result with the pause flag present
            [3988] = -3, [3996] = 1500, [4044] = 0, [4088] = 1500,
            // CheckPurchaseAsync delay; EnterDeviceCode's own error code (InvalidDeviceCode)
            [4236] = 500, [4736] = 4,
            // OpenItemAsync: load modes for owned, credits and store
            [5004] = 1, [5048] = 2, [5100] = 3,
            // HandleRetry: counts, sound looping and volume, page and skipLoad
            [5276] = 2, [5280] = 2, [5284] = 3, [5288] = 0, [5300] = 1, [5304] = 0,
            [5308] = 0.4, [5320] = 0, [5324] = 0,
            // Guide pages: start page, first page, previous and next steps, text index base
            [5368] = 1, [5408] = 1, [5420] = 1, [5432] = 1, [5436] = 1, [5448] = 1,
            // ErrorReportStateMachine states
            [5476] = 0, [5480] = -1, [5484] = -2, [5488] = -2,
            // LoadPage: item button layout, column counts, sizes, tiles and captions
            [7580] = 2130903044, [7592] = 600, [7596] = 3, [7600] = 5, [7604] = 32, [7608] = 10,
            [7624] = -1, [7628] = -2, [7632] = 16, [7636] = 8, [7644] = -2, [7648] = -2,
            [7652] = 2130837504, [7656] = 2130837505, [7660] = 1, [7664] = 4, [7668] = 4,
            [7676] = -2, [7680] = 17,
            // RenderLists: score button layout
            [7744] = 2130903045, [7760] = 2130903045,
            // ClearTextAsync: view states, fade animator values and duration, poll delay, MenuTop
            [8028] = 0, [8032] = 8, [8036] = 8, [8040] = 8, [8044] = 8, [8048] = 8, [8052] = 8,
            [8056] = 0, [8060] = 2, [8064] = 0, [8068] = 255, [8072] = 300, [8076] = 100,
            [8088] = (int)PageMode.MenuTop,
            // ResetBoardAsync: delays and view states
            [8104] = 200, [8116] = 8, [8120] = 0, [8124] = 0, [8128] = 0, [8132] = 200,
            // FormatAnswerAsync: delay and view states
            [8152] = 100, [8164] = 0, [8168] = 0, [8172] = 0, [8176] = 8, [8180] = 8, [8184] = 0,
        };

        public static int ReadInt32(int offset) => (int)Table[offset];

        public static float ReadSingle(int offset) => (float)Table[offset];

        public static double ReadDouble(int offset) => Table[offset];
    }
}
