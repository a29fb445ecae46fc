#pragma warning disable 0219

namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// The accessors that the code calls and StringTable.cs and StringTable.GetString.cs do not hold, numbered on from
        /// index 3160 in ordinal order of their names. Their encoded text is not in this checkout, so
        /// every start is the end of the last block (87111) and every count is 0.
        /// </summary>
        public static string ActionIdSeparator() {
            return CachedStrings[3160] ?? DecodeString(3160, 87111, 0);
        }

        public static string AfEngineUnit() {
            return CachedStrings[3161] ?? DecodeString(3161, 87111, 0);
        }

        public static string AngleBack() {
            return CachedStrings[3162] ?? DecodeString(3162, 87111, 0);
        }

        public static string AngleFront() {
            return CachedStrings[3163] ?? DecodeString(3163, 87111, 0);
        }

        public static string AngleHorizontal() {
            return CachedStrings[3164] ?? DecodeString(3164, 87111, 0);
        }

        public static string AngleIsoLeft() {
            return CachedStrings[3165] ?? DecodeString(3165, 87111, 0);
        }

        public static string AngleIsoPerspective() {
            return CachedStrings[3166] ?? DecodeString(3166, 87111, 0);
        }

        public static string AngleIsoRight() {
            return CachedStrings[3167] ?? DecodeString(3167, 87111, 0);
        }

        public static string AngleTop() {
            return CachedStrings[3168] ?? DecodeString(3168, 87111, 0);
        }

        public static string ApiKeyParseError() {
            return CachedStrings[3169] ?? DecodeString(3169, 87111, 0);
        }

        public static string ApplierDataIsNull() {
            return CachedStrings[3170] ?? DecodeString(3170, 87111, 0);
        }

        public static string ArchiveAllContextsButtonName() {
            return CachedStrings[3171] ?? DecodeString(3171, 87111, 0);
        }

        public static string ArchiveAllContextsLog() {
            return CachedStrings[3172] ?? DecodeString(3172, 87111, 0);
        }

        public static string AssetLibIconTargetFailed() {
            return CachedStrings[3173] ?? DecodeString(3173, 87111, 0);
        }

        public static string AssetLibIconTargetGenerated() {
            return CachedStrings[3174] ?? DecodeString(3174, 87111, 0);
        }

        public static string AssetsPrefix() {
            return CachedStrings[3175] ?? DecodeString(3175, 87111, 0);
        }

        public static string AssignmentScriptModString() {
            return CachedStrings[3176] ?? DecodeString(3176, 87111, 0);
        }

        public static string AssistantIconRecovery() {
            return CachedStrings[3177] ?? DecodeString(3177, 87111, 0);
        }

        public static string AutomaticRunToggleName() {
            return CachedStrings[3178] ?? DecodeString(3178, 87111, 0);
        }

        public static string BJ() {
            return CachedStrings[3179] ?? DecodeString(3179, 87111, 0);
        }

        public static string BK() {
            return CachedStrings[3180] ?? DecodeString(3180, 87111, 0);
        }

        public static string BL() {
            return CachedStrings[3181] ?? DecodeString(3181, 87111, 0);
        }

        public static string BM() {
            return CachedStrings[3182] ?? DecodeString(3182, 87111, 0);
        }

        public static string BN() {
            return CachedStrings[3183] ?? DecodeString(3183, 87111, 0);
        }

        public static string BO() {
            return CachedStrings[3184] ?? DecodeString(3184, 87111, 0);
        }

        public static string BP() {
            return CachedStrings[3185] ?? DecodeString(3185, 87111, 0);
        }

        public static string BQ() {
            return CachedStrings[3186] ?? DecodeString(3186, 87111, 0);
        }

        public static string BR() {
            return CachedStrings[3187] ?? DecodeString(3187, 87111, 0);
        }

        public static string BS() {
            return CachedStrings[3188] ?? DecodeString(3188, 87111, 0);
        }

        public static string BU() {
            return CachedStrings[3189] ?? DecodeString(3189, 87111, 0);
        }

        public static string BW() {
            return CachedStrings[3190] ?? DecodeString(3190, 87111, 0);
        }

        public static string Bi() {
            return CachedStrings[3191] ?? DecodeString(3191, 87111, 0);
        }

        public static string Bj() {
            return CachedStrings[3192] ?? DecodeString(3192, 87111, 0);
        }

        public static string Bk() {
            return CachedStrings[3193] ?? DecodeString(3193, 87111, 0);
        }

        public static string Bl() {
            return CachedStrings[3194] ?? DecodeString(3194, 87111, 0);
        }

        public static string BlankCoverName() {
            return CachedStrings[3195] ?? DecodeString(3195, 87111, 0);
        }

        public static string Bm() {
            return CachedStrings[3196] ?? DecodeString(3196, 87111, 0);
        }

        public static string Bn() {
            return CachedStrings[3197] ?? DecodeString(3197, 87111, 0);
        }

        public static string Bo() {
            return CachedStrings[3198] ?? DecodeString(3198, 87111, 0);
        }

        public static string BoundsCenterInvalidSuffix() {
            return CachedStrings[3199] ?? DecodeString(3199, 87111, 0);
        }

        public static string BoundsCommandName() {
            return CachedStrings[3200] ?? DecodeString(3200, 87111, 0);
        }

        public static string BoundsNotSupportedSuffix() {
            return CachedStrings[3201] ?? DecodeString(3201, 87111, 0);
        }

        public static string BoundsSizeInvalidSuffix() {
            return CachedStrings[3202] ?? DecodeString(3202, 87111, 0);
        }

        public static string BoundsSizeNegativeSuffix() {
            return CachedStrings[3203] ?? DecodeString(3203, 87111, 0);
        }

        public static string Bp() {
            return CachedStrings[3204] ?? DecodeString(3204, 87111, 0);
        }

        public static string Bq() {
            return CachedStrings[3205] ?? DecodeString(3205, 87111, 0);
        }

        public static string Br() {
            return CachedStrings[3206] ?? DecodeString(3206, 87111, 0);
        }

        public static string Bs() {
            return CachedStrings[3207] ?? DecodeString(3207, 87111, 0);
        }

        public static string Bu() {
            return CachedStrings[3208] ?? DecodeString(3208, 87111, 0);
        }

        public static string BuilderContentsParseErrorFormat() {
            return CachedStrings[3209] ?? DecodeString(3209, 87111, 0);
        }

        public static string BuilderResponseParseErrorFormat() {
            return CachedStrings[3210] ?? DecodeString(3210, 87111, 0);
        }

        public static string Bw() {
            return CachedStrings[3211] ?? DecodeString(3211, 87111, 0);
        }

        public static string BytesPng() {
            return CachedStrings[3212] ?? DecodeString(3212, 87111, 0);
        }

        public static string CA() {
            return CachedStrings[3213] ?? DecodeString(3213, 87111, 0);
        }

        public static string CB() {
            return CachedStrings[3214] ?? DecodeString(3214, 87111, 0);
        }

        public static string CD() {
            return CachedStrings[3215] ?? DecodeString(3215, 87111, 0);
        }

        public static string CE() {
            return CachedStrings[3216] ?? DecodeString(3216, 87111, 0);
        }

        public static string CF() {
            return CachedStrings[3217] ?? DecodeString(3217, 87111, 0);
        }

        public static string CH() {
            return CachedStrings[3218] ?? DecodeString(3218, 87111, 0);
        }

        public static string CI() {
            return CachedStrings[3219] ?? DecodeString(3219, 87111, 0);
        }

        public static string CL() {
            return CachedStrings[3220] ?? DecodeString(3220, 87111, 0);
        }

        public static string CM() {
            return CachedStrings[3221] ?? DecodeString(3221, 87111, 0);
        }

        public static string CN() {
            return CachedStrings[3222] ?? DecodeString(3222, 87111, 0);
        }

        public static string CP() {
            return CachedStrings[3223] ?? DecodeString(3223, 87111, 0);
        }

        public static string CQ() {
            return CachedStrings[3224] ?? DecodeString(3224, 87111, 0);
        }

        public static string CR() {
            return CachedStrings[3225] ?? DecodeString(3225, 87111, 0);
        }

        public static string CS() {
            return CachedStrings[3226] ?? DecodeString(3226, 87111, 0);
        }

        public static string CT() {
            return CachedStrings[3227] ?? DecodeString(3227, 87111, 0);
        }

        public static string CU() {
            return CachedStrings[3228] ?? DecodeString(3228, 87111, 0);
        }

        public static string CX() {
            return CachedStrings[3229] ?? DecodeString(3229, 87111, 0);
        }

        public static string CY() {
            return CachedStrings[3230] ?? DecodeString(3230, 87111, 0);
        }

        public static string CanceledStatus() {
            return CachedStrings[3231] ?? DecodeString(3231, 87111, 0);
        }

        public static string Cancelled() {
            return CachedStrings[3232] ?? DecodeString(3232, 87111, 0);
        }

        public static string CaptureSummaryCameraFieldOfViewPrefix() {
            return CachedStrings[3233] ?? DecodeString(3233, 87111, 0);
        }

        public static string CaptureSummaryCameraPrefix() {
            return CachedStrings[3234] ?? DecodeString(3234, 87111, 0);
        }

        public static string CaptureSummaryCameraViewPrefix() {
            return CachedStrings[3235] ?? DecodeString(3235, 87111, 0);
        }

        public static string CaptureSummaryCameraViewWidthHeightSeparator() {
            return CachedStrings[3236] ?? DecodeString(3236, 87111, 0);
        }

        public static string CaptureSummaryScreenshotIdPrefix() {
            return CachedStrings[3237] ?? DecodeString(3237, 87111, 0);
        }

        public static string CaptureSummaryVariantPathSeparator() {
            return CachedStrings[3238] ?? DecodeString(3238, 87111, 0);
        }

        public static string Cb() {
            return CachedStrings[3239] ?? DecodeString(3239, 87111, 0);
        }

        public static string Cc() {
            return CachedStrings[3240] ?? DecodeString(3240, 87111, 0);
        }

        public static string Cd() {
            return CachedStrings[3241] ?? DecodeString(3241, 87111, 0);
        }

        public static string Ce() {
            return CachedStrings[3242] ?? DecodeString(3242, 87111, 0);
        }

        public static string Cf() {
            return CachedStrings[3243] ?? DecodeString(3243, 87111, 0);
        }

        public static string Cg() {
            return CachedStrings[3244] ?? DecodeString(3244, 87111, 0);
        }

        public static string Ch() {
            return CachedStrings[3245] ?? DecodeString(3245, 87111, 0);
        }

        public static string CharacterCountFormat() {
            return CachedStrings[3246] ?? DecodeString(3246, 87111, 0);
        }

        public static string CharacterCountLabelName() {
            return CachedStrings[3247] ?? DecodeString(3247, 87111, 0);
        }

        public static string ChatActionsName() {
            return CachedStrings[3248] ?? DecodeString(3248, 87111, 0);
        }

        public static string ChatFooterName() {
            return CachedStrings[3249] ?? DecodeString(3249, 87111, 0);
        }

        public static string ChatModeHiddenElementName() {
            return CachedStrings[3250] ?? DecodeString(3250, 87111, 0);
        }

        public static string Ci() {
            return CachedStrings[3251] ?? DecodeString(3251, 87111, 0);
        }

        public static string Cj() {
            return CachedStrings[3252] ?? DecodeString(3252, 87111, 0);
        }

        public static string ClearBackendProjectDescriptionButtonName() {
            return CachedStrings[3253] ?? DecodeString(3253, 87111, 0);
        }

        public static string ClearBackendProjectDescriptionLog() {
            return CachedStrings[3254] ?? DecodeString(3254, 87111, 0);
        }

        public static string ClosureResponseLabelName() {
            return CachedStrings[3255] ?? DecodeString(3255, 87111, 0);
        }

        public static string Cm() {
            return CachedStrings[3256] ?? DecodeString(3256, 87111, 0);
        }

        public static string CommandErrorPrefix() {
            return CachedStrings[3257] ?? DecodeString(3257, 87111, 0);
        }

        public static string CommandMismatchInfix() {
            return CachedStrings[3258] ?? DecodeString(3258, 87111, 0);
        }

        public static string CommandMismatchSuffix() {
            return CachedStrings[3259] ?? DecodeString(3259, 87111, 0);
        }

        public static string ConditionParameterMissing() {
            return CachedStrings[3260] ?? DecodeString(3260, 87111, 0);
        }

        public static string ConfirmButtonName() {
            return CachedStrings[3261] ?? DecodeString(3261, 87111, 0);
        }

        public static string ConfirmSelectionButtonName() {
            return CachedStrings[3262] ?? DecodeString(3262, 87111, 0);
        }

        public static string ContextBaseFieldName() {
            return CachedStrings[3263] ?? DecodeString(3263, 87111, 0);
        }

        public static string ContextOthersFieldName() {
            return CachedStrings[3264] ?? DecodeString(3264, 87111, 0);
        }

        public static string CopyButtonName() {
            return CachedStrings[3265] ?? DecodeString(3265, 87111, 0);
        }

        public static string Cp() {
            return CachedStrings[3266] ?? DecodeString(3266, 87111, 0);
        }

        public static string Cq() {
            return CachedStrings[3267] ?? DecodeString(3267, 87111, 0);
        }

        public static string Cr() {
            return CachedStrings[3268] ?? DecodeString(3268, 87111, 0);
        }

        public static string CrawlLimitWarningEnd() {
            return CachedStrings[3269] ?? DecodeString(3269, 87111, 0);
        }

        public static string CrawlLimitWarningStart() {
            return CachedStrings[3270] ?? DecodeString(3270, 87111, 0);
        }

        public static string CrawlStepLogFormat() {
            return CachedStrings[3271] ?? DecodeString(3271, 87111, 0);
        }

        public static string CrawlTaskIdFormat() {
            return CachedStrings[3272] ?? DecodeString(3272, 87111, 0);
        }

        public static string CreateIntentName() {
            return CachedStrings[3273] ?? DecodeString(3273, 87111, 0);
        }

        public static string CreateModeMessageFormat() {
            return CachedStrings[3274] ?? DecodeString(3274, 87111, 0);
        }

        public static string Cubemap() {
            return CachedStrings[3275] ?? DecodeString(3275, 87111, 0);
        }

        public static string Cw() {
            return CachedStrings[3276] ?? DecodeString(3276, 87111, 0);
        }

        public static string Cx() {
            return CachedStrings[3277] ?? DecodeString(3277, 87111, 0);
        }

        public static string DE() {
            return CachedStrings[3278] ?? DecodeString(3278, 87111, 0);
        }

        public static string DF() {
            return CachedStrings[3279] ?? DecodeString(3279, 87111, 0);
        }

        public static string DG() {
            return CachedStrings[3280] ?? DecodeString(3280, 87111, 0);
        }

        public static string DL() {
            return CachedStrings[3281] ?? DecodeString(3281, 87111, 0);
        }

        public static string DM() {
            return CachedStrings[3282] ?? DecodeString(3282, 87111, 0);
        }

        public static string DN() {
            return CachedStrings[3283] ?? DecodeString(3283, 87111, 0);
        }

        public static string DO() {
            return CachedStrings[3284] ?? DecodeString(3284, 87111, 0);
        }

        public static string DR() {
            return CachedStrings[3285] ?? DecodeString(3285, 87111, 0);
        }

        public static string DS() {
            return CachedStrings[3286] ?? DecodeString(3286, 87111, 0);
        }

        public static string DT() {
            return CachedStrings[3287] ?? DecodeString(3287, 87111, 0);
        }

        public static string DU() {
            return CachedStrings[3288] ?? DecodeString(3288, 87111, 0);
        }

        public static string DV() {
            return CachedStrings[3289] ?? DecodeString(3289, 87111, 0);
        }

        public static string DW() {
            return CachedStrings[3290] ?? DecodeString(3290, 87111, 0);
        }

        public static string DX() {
            return CachedStrings[3291] ?? DecodeString(3291, 87111, 0);
        }

        public static string DY() {
            return CachedStrings[3292] ?? DecodeString(3292, 87111, 0);
        }

        public static string DZ() {
            return CachedStrings[3293] ?? DecodeString(3293, 87111, 0);
        }

        public static string DataPathMissing() {
            return CachedStrings[3294] ?? DecodeString(3294, 87111, 0);
        }

        public static string DataPathUnavailableMessage() {
            return CachedStrings[3295] ?? DecodeString(3295, 87111, 0);
        }

        public static string DateTimeFormat() {
            return CachedStrings[3296] ?? DecodeString(3296, 87111, 0);
        }

        public static string De() {
            return CachedStrings[3297] ?? DecodeString(3297, 87111, 0);
        }

        public static string DebugLabelDepthShaderName() {
            return CachedStrings[3298] ?? DecodeString(3298, 87111, 0);
        }

        public static string DebugLabelDepthValidationSummary() {
            return CachedStrings[3299] ?? DecodeString(3299, 87111, 0);
        }

        public static string DebugLabelFarDepthProperty() {
            return CachedStrings[3300] ?? DecodeString(3300, 87111, 0);
        }

        public static string DebugLabelNearDepthProperty() {
            return CachedStrings[3301] ?? DecodeString(3301, 87111, 0);
        }

        public static string DebugTextCaptureDepthForegroundResult() {
            return CachedStrings[3302] ?? DecodeString(3302, 87111, 0);
        }

        public static string DebugTextFailedCaptureDepthScreenshot() {
            return CachedStrings[3303] ?? DecodeString(3303, 87111, 0);
        }

        public static string DebugTextForegroundDepthOutput() {
            return CachedStrings[3304] ?? DecodeString(3304, 87111, 0);
        }

        public static string DebugTextForegroundDepthSource() {
            return CachedStrings[3305] ?? DecodeString(3305, 87111, 0);
        }

        public static string DebugTextSavedDepthCaptureToPathWithLabels() {
            return CachedStrings[3306] ?? DecodeString(3306, 87111, 0);
        }

        public static string DebugTextSavedForegroundDepthCaptureToPathWithLabels() {
            return CachedStrings[3307] ?? DecodeString(3307, 87111, 0);
        }

        public static string DefaultActionCategory() {
            return CachedStrings[3308] ?? DecodeString(3308, 87111, 0);
        }

        public static string DefaultActionName1() {
            return CachedStrings[3309] ?? DecodeString(3309, 87111, 0);
        }

        public static string DefaultActionName2() {
            return CachedStrings[3310] ?? DecodeString(3310, 87111, 0);
        }

        public static string DefaultActionName3() {
            return CachedStrings[3311] ?? DecodeString(3311, 87111, 0);
        }

        public static string DefaultActionSuffix1() {
            return CachedStrings[3312] ?? DecodeString(3312, 87111, 0);
        }

        public static string DefaultActionSuffix2() {
            return CachedStrings[3313] ?? DecodeString(3313, 87111, 0);
        }

        public static string DefaultActionSuffix3() {
            return CachedStrings[3314] ?? DecodeString(3314, 87111, 0);
        }

        public static string DefaultExtension() {
            return CachedStrings[3315] ?? DecodeString(3315, 87111, 0);
        }

        public static string DefaultParameterName() {
            return CachedStrings[3316] ?? DecodeString(3316, 87111, 0);
        }

        public static string DefaultTexturePrefix() {
            return CachedStrings[3317] ?? DecodeString(3317, 87111, 0);
        }

        public static string DepthCalibrationUvOriginTopLeft() {
            return CachedStrings[3318] ?? DecodeString(3318, 87111, 0);
        }

        public static string DirectoryEnumerationMessage() {
            return CachedStrings[3319] ?? DecodeString(3319, 87111, 0);
        }

        public static string DirectorySuffix() {
            return CachedStrings[3320] ?? DecodeString(3320, 87111, 0);
        }

        public static string DislikeButtonName() {
            return CachedStrings[3321] ?? DecodeString(3321, 87111, 0);
        }

        public static string DisplayStatusHandlerErrorFormat() {
            return CachedStrings[3322] ?? DecodeString(3322, 87111, 0);
        }

        public static string DisplayStatusUpdateMessage() {
            return CachedStrings[3323] ?? DecodeString(3323, 87111, 0);
        }

        public static string Dk() {
            return CachedStrings[3324] ?? DecodeString(3324, 87111, 0);
        }

        public static string Dl() {
            return CachedStrings[3325] ?? DecodeString(3325, 87111, 0);
        }

        public static string Dm() {
            return CachedStrings[3326] ?? DecodeString(3326, 87111, 0);
        }

        public static string Dn() {
            return CachedStrings[3327] ?? DecodeString(3327, 87111, 0);
        }

        public static string Dr() {
            return CachedStrings[3328] ?? DecodeString(3328, 87111, 0);
        }

        public static string Ds() {
            return CachedStrings[3329] ?? DecodeString(3329, 87111, 0);
        }

        public static string Dt() {
            return CachedStrings[3330] ?? DecodeString(3330, 87111, 0);
        }

        public static string Du() {
            return CachedStrings[3331] ?? DecodeString(3331, 87111, 0);
        }

        public static string Dv() {
            return CachedStrings[3332] ?? DecodeString(3332, 87111, 0);
        }

        public static string Dw() {
            return CachedStrings[3333] ?? DecodeString(3333, 87111, 0);
        }

        public static string Dx() {
            return CachedStrings[3334] ?? DecodeString(3334, 87111, 0);
        }

        public static string Dy() {
            return CachedStrings[3335] ?? DecodeString(3335, 87111, 0);
        }

        public static string Dz() {
            return CachedStrings[3336] ?? DecodeString(3336, 87111, 0);
        }

        public static string EA() {
            return CachedStrings[3337] ?? DecodeString(3337, 87111, 0);
        }

        public static string EB() {
            return CachedStrings[3338] ?? DecodeString(3338, 87111, 0);
        }

        public static string EC() {
            return CachedStrings[3339] ?? DecodeString(3339, 87111, 0);
        }

        public static string ED() {
            return CachedStrings[3340] ?? DecodeString(3340, 87111, 0);
        }

        public static string EE() {
            return CachedStrings[3341] ?? DecodeString(3341, 87111, 0);
        }

        public static string EF() {
            return CachedStrings[3342] ?? DecodeString(3342, 87111, 0);
        }

        public static string EG() {
            return CachedStrings[3343] ?? DecodeString(3343, 87111, 0);
        }

        public static string EH() {
            return CachedStrings[3344] ?? DecodeString(3344, 87111, 0);
        }

        public static string EI() {
            return CachedStrings[3345] ?? DecodeString(3345, 87111, 0);
        }

        public static string EJ() {
            return CachedStrings[3346] ?? DecodeString(3346, 87111, 0);
        }

        public static string EK() {
            return CachedStrings[3347] ?? DecodeString(3347, 87111, 0);
        }

        public static string EL() {
            return CachedStrings[3348] ?? DecodeString(3348, 87111, 0);
        }

        public static string EM() {
            return CachedStrings[3349] ?? DecodeString(3349, 87111, 0);
        }

        public static string EN() {
            return CachedStrings[3350] ?? DecodeString(3350, 87111, 0);
        }

        public static string EO() {
            return CachedStrings[3351] ?? DecodeString(3351, 87111, 0);
        }

        public static string EP() {
            return CachedStrings[3352] ?? DecodeString(3352, 87111, 0);
        }

        public static string EQ() {
            return CachedStrings[3353] ?? DecodeString(3353, 87111, 0);
        }

        public static string ER() {
            return CachedStrings[3354] ?? DecodeString(3354, 87111, 0);
        }

        public static string ES() {
            return CachedStrings[3355] ?? DecodeString(3355, 87111, 0);
        }

        public static string ET() {
            return CachedStrings[3356] ?? DecodeString(3356, 87111, 0);
        }

        public static string EU() {
            return CachedStrings[3357] ?? DecodeString(3357, 87111, 0);
        }

        public static string EV() {
            return CachedStrings[3358] ?? DecodeString(3358, 87111, 0);
        }

        public static string EW() {
            return CachedStrings[3359] ?? DecodeString(3359, 87111, 0);
        }

        public static string EX() {
            return CachedStrings[3360] ?? DecodeString(3360, 87111, 0);
        }

        public static string EY() {
            return CachedStrings[3361] ?? DecodeString(3361, 87111, 0);
        }

        public static string EZ() {
            return CachedStrings[3362] ?? DecodeString(3362, 87111, 0);
        }

        public static string Ea() {
            return CachedStrings[3363] ?? DecodeString(3363, 87111, 0);
        }

        public static string Eb() {
            return CachedStrings[3364] ?? DecodeString(3364, 87111, 0);
        }

        public static string Ec() {
            return CachedStrings[3365] ?? DecodeString(3365, 87111, 0);
        }

        public static string Ed() {
            return CachedStrings[3366] ?? DecodeString(3366, 87111, 0);
        }

        public static string Ee() {
            return CachedStrings[3367] ?? DecodeString(3367, 87111, 0);
        }

        public static string Ef() {
            return CachedStrings[3368] ?? DecodeString(3368, 87111, 0);
        }

        public static string Eg() {
            return CachedStrings[3369] ?? DecodeString(3369, 87111, 0);
        }

        public static string Eh() {
            return CachedStrings[3370] ?? DecodeString(3370, 87111, 0);
        }

        public static string Ei() {
            return CachedStrings[3371] ?? DecodeString(3371, 87111, 0);
        }

        public static string Ej() {
            return CachedStrings[3372] ?? DecodeString(3372, 87111, 0);
        }

        public static string Ek() {
            return CachedStrings[3373] ?? DecodeString(3373, 87111, 0);
        }

        public static string El() {
            return CachedStrings[3374] ?? DecodeString(3374, 87111, 0);
        }

        public static string Em() {
            return CachedStrings[3375] ?? DecodeString(3375, 87111, 0);
        }

        public static string EmailLabelName() {
            return CachedStrings[3376] ?? DecodeString(3376, 87111, 0);
        }

        public static string EmbeddedMaterialsFolder() {
            return CachedStrings[3377] ?? DecodeString(3377, 87111, 0);
        }

        public static string EmptyBuilderContentsMessage() {
            return CachedStrings[3378] ?? DecodeString(3378, 87111, 0);
        }

        public static string EmptyBuilderResponseMessage() {
            return CachedStrings[3379] ?? DecodeString(3379, 87111, 0);
        }

        public static string En() {
            return CachedStrings[3380] ?? DecodeString(3380, 87111, 0);
        }

        public static string EntryLimitNotice() {
            return CachedStrings[3381] ?? DecodeString(3381, 87111, 0);
        }

        public static string Eo() {
            return CachedStrings[3382] ?? DecodeString(3382, 87111, 0);
        }

        public static string Ep() {
            return CachedStrings[3383] ?? DecodeString(3383, 87111, 0);
        }

        public static string Eq() {
            return CachedStrings[3384] ?? DecodeString(3384, 87111, 0);
        }

        public static string Er() {
            return CachedStrings[3385] ?? DecodeString(3385, 87111, 0);
        }

        public static string ErrorMessageBothDepthCaptureMethodsFailed() {
            return CachedStrings[3386] ?? DecodeString(3386, 87111, 0);
        }

        public static string ErrorMessageBothDepthCaptureMethodsFailedSeparator() {
            return CachedStrings[3387] ?? DecodeString(3387, 87111, 0);
        }

        public static string ErrorMessageBothDepthCaptureMethodsFailedSuffix() {
            return CachedStrings[3388] ?? DecodeString(3388, 87111, 0);
        }

        public static string ErrorMessageCaptureDepthScreenshotMissingBounds() {
            return CachedStrings[3389] ?? DecodeString(3389, 87111, 0);
        }

        public static string ErrorMessageCaptureDepthScreenshotMissingTargets() {
            return CachedStrings[3390] ?? DecodeString(3390, 87111, 0);
        }

        public static string ErrorMessageDepthTextureEmpty() {
            return CachedStrings[3391] ?? DecodeString(3391, 87111, 0);
        }

        public static string ErrorMessageDepthTextureNull() {
            return CachedStrings[3392] ?? DecodeString(3392, 87111, 0);
        }

        public static string ErrorMessageFailedToResolveScreenshotCamera() {
            return CachedStrings[3393] ?? DecodeString(3393, 87111, 0);
        }

        public static string ErrorMessageFallbackDepthCaptureLooksInvalid() {
            return CachedStrings[3394] ?? DecodeString(3394, 87111, 0);
        }

        public static string ErrorMessageFirstTargetObjectDisposed() {
            return CachedStrings[3395] ?? DecodeString(3395, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthCaptureFailed() {
            return CachedStrings[3396] ?? DecodeString(3396, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthFallbackFailed() {
            return CachedStrings[3397] ?? DecodeString(3397, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthFallbackMissingBounds() {
            return CachedStrings[3398] ?? DecodeString(3398, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthFallbackNoHits() {
            return CachedStrings[3399] ?? DecodeString(3399, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthFallbackPhysicsSceneInvalid() {
            return CachedStrings[3400] ?? DecodeString(3400, 87111, 0);
        }

        public static string ErrorMessageForegroundDepthFallbackSceneInvalid() {
            return CachedStrings[3401] ?? DecodeString(3401, 87111, 0);
        }

        public static string ErrorMessageMissingDepthShader() {
            return CachedStrings[3402] ?? DecodeString(3402, 87111, 0);
        }

        public static string ErrorMessageSeparator() {
            return CachedStrings[3403] ?? DecodeString(3403, 87111, 0);
        }

        public static string ErrorSeparator() {
            return CachedStrings[3404] ?? DecodeString(3404, 87111, 0);
        }

        public static string Es() {
            return CachedStrings[3405] ?? DecodeString(3405, 87111, 0);
        }

        public static string Et() {
            return CachedStrings[3406] ?? DecodeString(3406, 87111, 0);
        }

        public static string Eu() {
            return CachedStrings[3407] ?? DecodeString(3407, 87111, 0);
        }

        public static string Ev() {
            return CachedStrings[3408] ?? DecodeString(3408, 87111, 0);
        }

        public static string EvaluatorInputFormat() {
            return CachedStrings[3409] ?? DecodeString(3409, 87111, 0);
        }

        public static string EvaluatorParseError() {
            return CachedStrings[3410] ?? DecodeString(3410, 87111, 0);
        }

        public static string EvaluatorResultFormat() {
            return CachedStrings[3411] ?? DecodeString(3411, 87111, 0);
        }

        public static string EvaluatorStarted() {
            return CachedStrings[3412] ?? DecodeString(3412, 87111, 0);
        }

        public static string EvaluatorTaskId() {
            return CachedStrings[3413] ?? DecodeString(3413, 87111, 0);
        }

        public static string Ew() {
            return CachedStrings[3414] ?? DecodeString(3414, 87111, 0);
        }

        public static string Ex() {
            return CachedStrings[3415] ?? DecodeString(3415, 87111, 0);
        }

        public static string ExecutionUnitNounEnd() {
            return CachedStrings[3416] ?? DecodeString(3416, 87111, 0);
        }

        public static string ExecutionUnitNounStart() {
            return CachedStrings[3417] ?? DecodeString(3417, 87111, 0);
        }

        public static string Ey() {
            return CachedStrings[3418] ?? DecodeString(3418, 87111, 0);
        }

        public static string Ez() {
            return CachedStrings[3419] ?? DecodeString(3419, 87111, 0);
        }

        public static string FA() {
            return CachedStrings[3420] ?? DecodeString(3420, 87111, 0);
        }

        public static string FB() {
            return CachedStrings[3421] ?? DecodeString(3421, 87111, 0);
        }

        public static string FC() {
            return CachedStrings[3422] ?? DecodeString(3422, 87111, 0);
        }

        public static string FD() {
            return CachedStrings[3423] ?? DecodeString(3423, 87111, 0);
        }

        public static string FE() {
            return CachedStrings[3424] ?? DecodeString(3424, 87111, 0);
        }

        public static string FF() {
            return CachedStrings[3425] ?? DecodeString(3425, 87111, 0);
        }

        public static string FG() {
            return CachedStrings[3426] ?? DecodeString(3426, 87111, 0);
        }

        public static string FH() {
            return CachedStrings[3427] ?? DecodeString(3427, 87111, 0);
        }

        public static string FI() {
            return CachedStrings[3428] ?? DecodeString(3428, 87111, 0);
        }

        public static string FJ() {
            return CachedStrings[3429] ?? DecodeString(3429, 87111, 0);
        }

        public static string FK() {
            return CachedStrings[3430] ?? DecodeString(3430, 87111, 0);
        }

        public static string FL() {
            return CachedStrings[3431] ?? DecodeString(3431, 87111, 0);
        }

        public static string FM() {
            return CachedStrings[3432] ?? DecodeString(3432, 87111, 0);
        }

        public static string FN() {
            return CachedStrings[3433] ?? DecodeString(3433, 87111, 0);
        }

        public static string FO() {
            return CachedStrings[3434] ?? DecodeString(3434, 87111, 0);
        }

        public static string FP() {
            return CachedStrings[3435] ?? DecodeString(3435, 87111, 0);
        }

        public static string FQ() {
            return CachedStrings[3436] ?? DecodeString(3436, 87111, 0);
        }

        public static string FR() {
            return CachedStrings[3437] ?? DecodeString(3437, 87111, 0);
        }

        public static string FS() {
            return CachedStrings[3438] ?? DecodeString(3438, 87111, 0);
        }

        public static string FT() {
            return CachedStrings[3439] ?? DecodeString(3439, 87111, 0);
        }

        public static string FU() {
            return CachedStrings[3440] ?? DecodeString(3440, 87111, 0);
        }

        public static string FV() {
            return CachedStrings[3441] ?? DecodeString(3441, 87111, 0);
        }

        public static string FW() {
            return CachedStrings[3442] ?? DecodeString(3442, 87111, 0);
        }

        public static string FX() {
            return CachedStrings[3443] ?? DecodeString(3443, 87111, 0);
        }

        public static string FY() {
            return CachedStrings[3444] ?? DecodeString(3444, 87111, 0);
        }

        public static string FZ() {
            return CachedStrings[3445] ?? DecodeString(3445, 87111, 0);
        }

        public static string Fa() {
            return CachedStrings[3446] ?? DecodeString(3446, 87111, 0);
        }

        public static string FailedToCaptureSelectedTargets() {
            return CachedStrings[3447] ?? DecodeString(3447, 87111, 0);
        }

        public static string FailedToCaptureTargetObject() {
            return CachedStrings[3448] ?? DecodeString(3448, 87111, 0);
        }

        public static string Fb() {
            return CachedStrings[3449] ?? DecodeString(3449, 87111, 0);
        }

        public static string Fc() {
            return CachedStrings[3450] ?? DecodeString(3450, 87111, 0);
        }

        public static string Fd() {
            return CachedStrings[3451] ?? DecodeString(3451, 87111, 0);
        }

        public static string Fe() {
            return CachedStrings[3452] ?? DecodeString(3452, 87111, 0);
        }

        public static string Ff() {
            return CachedStrings[3453] ?? DecodeString(3453, 87111, 0);
        }

        public static string Fg() {
            return CachedStrings[3454] ?? DecodeString(3454, 87111, 0);
        }

        public static string Fh() {
            return CachedStrings[3455] ?? DecodeString(3455, 87111, 0);
        }

        public static string Fi() {
            return CachedStrings[3456] ?? DecodeString(3456, 87111, 0);
        }

        public static string FileEnumerationMessage() {
            return CachedStrings[3457] ?? DecodeString(3457, 87111, 0);
        }

        public static string FillBarName() {
            return CachedStrings[3458] ?? DecodeString(3458, 87111, 0);
        }

        public static string FindCodeCommandError() {
            return CachedStrings[3459] ?? DecodeString(3459, 87111, 0);
        }

        public static string FindCodeCommandErrorOccured() {
            return CachedStrings[3460] ?? DecodeString(3460, 87111, 0);
        }

        public static string FinishedStatusFormat() {
            return CachedStrings[3461] ?? DecodeString(3461, 87111, 0);
        }

        public static string Fj() {
            return CachedStrings[3462] ?? DecodeString(3462, 87111, 0);
        }

        public static string Fk() {
            return CachedStrings[3463] ?? DecodeString(3463, 87111, 0);
        }

        public static string Fl() {
            return CachedStrings[3464] ?? DecodeString(3464, 87111, 0);
        }

        public static string FloatDecimalsMustBeNonNegativeSuffix() {
            return CachedStrings[3465] ?? DecodeString(3465, 87111, 0);
        }

        public static string Fm() {
            return CachedStrings[3466] ?? DecodeString(3466, 87111, 0);
        }

        public static string Fn() {
            return CachedStrings[3467] ?? DecodeString(3467, 87111, 0);
        }

        public static string Fo() {
            return CachedStrings[3468] ?? DecodeString(3468, 87111, 0);
        }

        public static string FolderSeparator() {
            return CachedStrings[3469] ?? DecodeString(3469, 87111, 0);
        }

        public static string For() {
            return CachedStrings[3470] ?? DecodeString(3470, 87111, 0);
        }

        public static string Fp() {
            return CachedStrings[3471] ?? DecodeString(3471, 87111, 0);
        }

        public static string Fq() {
            return CachedStrings[3472] ?? DecodeString(3472, 87111, 0);
        }

        public static string Fr() {
            return CachedStrings[3473] ?? DecodeString(3473, 87111, 0);
        }

        public static string Free() {
            return CachedStrings[3474] ?? DecodeString(3474, 87111, 0);
        }

        public static string Fs() {
            return CachedStrings[3475] ?? DecodeString(3475, 87111, 0);
        }

        public static string Ft() {
            return CachedStrings[3476] ?? DecodeString(3476, 87111, 0);
        }

        public static string Fu() {
            return CachedStrings[3477] ?? DecodeString(3477, 87111, 0);
        }

        public static string Fv() {
            return CachedStrings[3478] ?? DecodeString(3478, 87111, 0);
        }

        public static string Fw() {
            return CachedStrings[3479] ?? DecodeString(3479, 87111, 0);
        }

        public static string Fx() {
            return CachedStrings[3480] ?? DecodeString(3480, 87111, 0);
        }

        public static string Fy() {
            return CachedStrings[3481] ?? DecodeString(3481, 87111, 0);
        }

        public static string Fz() {
            return CachedStrings[3482] ?? DecodeString(3482, 87111, 0);
        }

        public static string GI() {
            return CachedStrings[3483] ?? DecodeString(3483, 87111, 0);
        }

        public static string GX() {
            return CachedStrings[3484] ?? DecodeString(3484, 87111, 0);
        }

        public static string GameObjectRegistryNotAvailable() {
            return CachedStrings[3485] ?? DecodeString(3485, 87111, 0);
        }

        public static string Generated3DModelContainerName() {
            return CachedStrings[3486] ?? DecodeString(3486, 87111, 0);
        }

        public static string GetApiKeyHeaderName() {
            return CachedStrings[3487] ?? DecodeString(3487, 87111, 0);
        }

        public static string GetClientVersionHeaderName() {
            return CachedStrings[3488] ?? DecodeString(3488, 87111, 0);
        }

        public static string GetHttpErrorFormat() {
            return CachedStrings[3489] ?? DecodeString(3489, 87111, 0);
        }

        public static string GetSessionHeaderName() {
            return CachedStrings[3490] ?? DecodeString(3490, 87111, 0);
        }

        public static string GetSignatureHeaderName() {
            return CachedStrings[3491] ?? DecodeString(3491, 87111, 0);
        }

        public static string GetString185() {
            return CachedStrings[3492] ?? DecodeString(3492, 87111, 0);
        }

        public static string GetString2559() {
            return CachedStrings[3493] ?? DecodeString(3493, 87111, 0);
        }

        public static string GetString3029() {
            return CachedStrings[3494] ?? DecodeString(3494, 87111, 0);
        }

        public static string GetString3041() {
            return CachedStrings[3495] ?? DecodeString(3495, 87111, 0);
        }

        public static string GetString3042() {
            return CachedStrings[3496] ?? DecodeString(3496, 87111, 0);
        }

        public static string GetString3045() {
            return CachedStrings[3497] ?? DecodeString(3497, 87111, 0);
        }

        public static string GetString3051() {
            return CachedStrings[3498] ?? DecodeString(3498, 87111, 0);
        }

        public static string GetString3052() {
            return CachedStrings[3499] ?? DecodeString(3499, 87111, 0);
        }

        public static string GetString3053() {
            return CachedStrings[3500] ?? DecodeString(3500, 87111, 0);
        }

        public static string GetString3054() {
            return CachedStrings[3501] ?? DecodeString(3501, 87111, 0);
        }

        public static string GetString3055() {
            return CachedStrings[3502] ?? DecodeString(3502, 87111, 0);
        }

        public static string GetString3056() {
            return CachedStrings[3503] ?? DecodeString(3503, 87111, 0);
        }

        public static string GetString3057() {
            return CachedStrings[3504] ?? DecodeString(3504, 87111, 0);
        }

        public static string GetString3058() {
            return CachedStrings[3505] ?? DecodeString(3505, 87111, 0);
        }

        public static string GetString3059() {
            return CachedStrings[3506] ?? DecodeString(3506, 87111, 0);
        }

        public static string GetString3060() {
            return CachedStrings[3507] ?? DecodeString(3507, 87111, 0);
        }

        public static string GetString3061() {
            return CachedStrings[3508] ?? DecodeString(3508, 87111, 0);
        }

        public static string GetString3062() {
            return CachedStrings[3509] ?? DecodeString(3509, 87111, 0);
        }

        public static string GetString3063() {
            return CachedStrings[3510] ?? DecodeString(3510, 87111, 0);
        }

        public static string GetString3064() {
            return CachedStrings[3511] ?? DecodeString(3511, 87111, 0);
        }

        public static string GetString3065() {
            return CachedStrings[3512] ?? DecodeString(3512, 87111, 0);
        }

        public static string GetString3066() {
            return CachedStrings[3513] ?? DecodeString(3513, 87111, 0);
        }

        public static string GetString3067() {
            return CachedStrings[3514] ?? DecodeString(3514, 87111, 0);
        }

        public static string GetString3068() {
            return CachedStrings[3515] ?? DecodeString(3515, 87111, 0);
        }

        public static string GetString741() {
            return CachedStrings[3516] ?? DecodeString(3516, 87111, 0);
        }

        public static string GetString755() {
            return CachedStrings[3517] ?? DecodeString(3517, 87111, 0);
        }

        public static string GetString756() {
            return CachedStrings[3518] ?? DecodeString(3518, 87111, 0);
        }

        public static string GetVersionErrorMarker() {
            return CachedStrings[3519] ?? DecodeString(3519, 87111, 0);
        }

        public static string GivenRegistryMustNotBeNull() {
            return CachedStrings[3520] ?? DecodeString(3520, 87111, 0);
        }

        public static string GoToShopButtonName() {
            return CachedStrings[3521] ?? DecodeString(3521, 87111, 0);
        }

        public static string HA() {
            return CachedStrings[3522] ?? DecodeString(3522, 87111, 0);
        }

        public static string HB() {
            return CachedStrings[3523] ?? DecodeString(3523, 87111, 0);
        }

        public static string HC() {
            return CachedStrings[3524] ?? DecodeString(3524, 87111, 0);
        }

        public static string HD() {
            return CachedStrings[3525] ?? DecodeString(3525, 87111, 0);
        }

        public static string HE() {
            return CachedStrings[3526] ?? DecodeString(3526, 87111, 0);
        }

        public static string HJ() {
            return CachedStrings[3527] ?? DecodeString(3527, 87111, 0);
        }

        public static string HK() {
            return CachedStrings[3528] ?? DecodeString(3528, 87111, 0);
        }

        public static string HL() {
            return CachedStrings[3529] ?? DecodeString(3529, 87111, 0);
        }

        public static string HM() {
            return CachedStrings[3530] ?? DecodeString(3530, 87111, 0);
        }

        public static string HN() {
            return CachedStrings[3531] ?? DecodeString(3531, 87111, 0);
        }

        public static string HO() {
            return CachedStrings[3532] ?? DecodeString(3532, 87111, 0);
        }

        public static string HP() {
            return CachedStrings[3533] ?? DecodeString(3533, 87111, 0);
        }

        public static string HQ() {
            return CachedStrings[3534] ?? DecodeString(3534, 87111, 0);
        }

        public static string HR() {
            return CachedStrings[3535] ?? DecodeString(3535, 87111, 0);
        }

        public static string HS() {
            return CachedStrings[3536] ?? DecodeString(3536, 87111, 0);
        }

        public static string HT() {
            return CachedStrings[3537] ?? DecodeString(3537, 87111, 0);
        }

        public static string HU() {
            return CachedStrings[3538] ?? DecodeString(3538, 87111, 0);
        }

        public static string HV() {
            return CachedStrings[3539] ?? DecodeString(3539, 87111, 0);
        }

        public static string HW() {
            return CachedStrings[3540] ?? DecodeString(3540, 87111, 0);
        }

        public static string HX() {
            return CachedStrings[3541] ?? DecodeString(3541, 87111, 0);
        }

        public static string HY() {
            return CachedStrings[3542] ?? DecodeString(3542, 87111, 0);
        }

        public static string HZ() {
            return CachedStrings[3543] ?? DecodeString(3543, 87111, 0);
        }

        public static string Ha() {
            return CachedStrings[3544] ?? DecodeString(3544, 87111, 0);
        }

        public static string Hb() {
            return CachedStrings[3545] ?? DecodeString(3545, 87111, 0);
        }

        public static string Hc() {
            return CachedStrings[3546] ?? DecodeString(3546, 87111, 0);
        }

        public static string Hd() {
            return CachedStrings[3547] ?? DecodeString(3547, 87111, 0);
        }

        public static string He() {
            return CachedStrings[3548] ?? DecodeString(3548, 87111, 0);
        }

        public static string HeaderContainerName() {
            return CachedStrings[3549] ?? DecodeString(3549, 87111, 0);
        }

        public static string Hg() {
            return CachedStrings[3550] ?? DecodeString(3550, 87111, 0);
        }

        public static string Hj() {
            return CachedStrings[3551] ?? DecodeString(3551, 87111, 0);
        }

        public static string Hk() {
            return CachedStrings[3552] ?? DecodeString(3552, 87111, 0);
        }

        public static string Hl() {
            return CachedStrings[3553] ?? DecodeString(3553, 87111, 0);
        }

        public static string Hm() {
            return CachedStrings[3554] ?? DecodeString(3554, 87111, 0);
        }

        public static string Hn() {
            return CachedStrings[3555] ?? DecodeString(3555, 87111, 0);
        }

        public static string Ho() {
            return CachedStrings[3556] ?? DecodeString(3556, 87111, 0);
        }

        public static string Hp() {
            return CachedStrings[3557] ?? DecodeString(3557, 87111, 0);
        }

        public static string Hq() {
            return CachedStrings[3558] ?? DecodeString(3558, 87111, 0);
        }

        public static string Hr() {
            return CachedStrings[3559] ?? DecodeString(3559, 87111, 0);
        }

        public static string Hs() {
            return CachedStrings[3560] ?? DecodeString(3560, 87111, 0);
        }

        public static string Ht() {
            return CachedStrings[3561] ?? DecodeString(3561, 87111, 0);
        }

        public static string Hu() {
            return CachedStrings[3562] ?? DecodeString(3562, 87111, 0);
        }

        public static string Hv() {
            return CachedStrings[3563] ?? DecodeString(3563, 87111, 0);
        }

        public static string Hw() {
            return CachedStrings[3564] ?? DecodeString(3564, 87111, 0);
        }

        public static string Hx() {
            return CachedStrings[3565] ?? DecodeString(3565, 87111, 0);
        }

        public static string Hy() {
            return CachedStrings[3566] ?? DecodeString(3566, 87111, 0);
        }

        public static string Hz() {
            return CachedStrings[3567] ?? DecodeString(3567, 87111, 0);
        }

        public static string IA() {
            return CachedStrings[3568] ?? DecodeString(3568, 87111, 0);
        }

        public static string IB() {
            return CachedStrings[3569] ?? DecodeString(3569, 87111, 0);
        }

        public static string IC() {
            return CachedStrings[3570] ?? DecodeString(3570, 87111, 0);
        }

        public static string ID() {
            return CachedStrings[3571] ?? DecodeString(3571, 87111, 0);
        }

        public static string IE() {
            return CachedStrings[3572] ?? DecodeString(3572, 87111, 0);
        }

        public static string IF() {
            return CachedStrings[3573] ?? DecodeString(3573, 87111, 0);
        }

        public static string IG() {
            return CachedStrings[3574] ?? DecodeString(3574, 87111, 0);
        }

        public static string IH() {
            return CachedStrings[3575] ?? DecodeString(3575, 87111, 0);
        }

        public static string Ia() {
            return CachedStrings[3576] ?? DecodeString(3576, 87111, 0);
        }

        public static string Ib() {
            return CachedStrings[3577] ?? DecodeString(3577, 87111, 0);
        }

        public static string Ic() {
            return CachedStrings[3578] ?? DecodeString(3578, 87111, 0);
        }

        public static string IconSaveAlias() {
            return CachedStrings[3579] ?? DecodeString(3579, 87111, 0);
        }

        public static string Id() {
            return CachedStrings[3580] ?? DecodeString(3580, 87111, 0);
        }

        public static string IdClose() {
            return CachedStrings[3581] ?? DecodeString(3581, 87111, 0);
        }

        public static string IdOpen() {
            return CachedStrings[3582] ?? DecodeString(3582, 87111, 0);
        }

        public static string Ie() {
            return CachedStrings[3583] ?? DecodeString(3583, 87111, 0);
        }

        public static string If() {
            return CachedStrings[3584] ?? DecodeString(3584, 87111, 0);
        }

        public static string Ig() {
            return CachedStrings[3585] ?? DecodeString(3585, 87111, 0);
        }

        public static string Ih() {
            return CachedStrings[3586] ?? DecodeString(3586, 87111, 0);
        }

        public static string ImportedMaterialPrefix() {
            return CachedStrings[3587] ?? DecodeString(3587, 87111, 0);
        }

        public static string IndexingErrorOccured() {
            return CachedStrings[3588] ?? DecodeString(3588, 87111, 0);
        }

        public static string InitialResponseLabelName() {
            return CachedStrings[3589] ?? DecodeString(3589, 87111, 0);
        }

        public static string InitialWorkStatus() {
            return CachedStrings[3590] ?? DecodeString(3590, 87111, 0);
        }

        public static string InvalidAssignmentAddAttemptException() {
            return CachedStrings[3591] ?? DecodeString(3591, 87111, 0);
        }

        public static string IsFocused() {
            return CachedStrings[3592] ?? DecodeString(3592, 87111, 0);
        }

        public static string IsStatic() {
            return CachedStrings[3593] ?? DecodeString(3593, 87111, 0);
        }

        public static string KB() {
            return CachedStrings[3594] ?? DecodeString(3594, 87111, 0);
        }

        public static string KP() {
            return CachedStrings[3595] ?? DecodeString(3595, 87111, 0);
        }

        public static string Kind() {
            return CachedStrings[3596] ?? DecodeString(3596, 87111, 0);
        }

        public static string KindFirst() {
            return CachedStrings[3597] ?? DecodeString(3597, 87111, 0);
        }

        public static string KindSecond() {
            return CachedStrings[3598] ?? DecodeString(3598, 87111, 0);
        }

        public static string KindThird() {
            return CachedStrings[3599] ?? DecodeString(3599, 87111, 0);
        }

        public static string Ko() {
            return CachedStrings[3600] ?? DecodeString(3600, 87111, 0);
        }

        public static string LD() {
            return CachedStrings[3601] ?? DecodeString(3601, 87111, 0);
        }

        public static string LE() {
            return CachedStrings[3602] ?? DecodeString(3602, 87111, 0);
        }

        public static string LF() {
            return CachedStrings[3603] ?? DecodeString(3603, 87111, 0);
        }

        public static string LG() {
            return CachedStrings[3604] ?? DecodeString(3604, 87111, 0);
        }

        public static string LH() {
            return CachedStrings[3605] ?? DecodeString(3605, 87111, 0);
        }

        public static string LI() {
            return CachedStrings[3606] ?? DecodeString(3606, 87111, 0);
        }

        public static string LJ() {
            return CachedStrings[3607] ?? DecodeString(3607, 87111, 0);
        }

        public static string LP() {
            return CachedStrings[3608] ?? DecodeString(3608, 87111, 0);
        }

        public static string LQ() {
            return CachedStrings[3609] ?? DecodeString(3609, 87111, 0);
        }

        public static string LR() {
            return CachedStrings[3610] ?? DecodeString(3610, 87111, 0);
        }

        public static string LS() {
            return CachedStrings[3611] ?? DecodeString(3611, 87111, 0);
        }

        public static string LT() {
            return CachedStrings[3612] ?? DecodeString(3612, 87111, 0);
        }

        public static string LU() {
            return CachedStrings[3613] ?? DecodeString(3613, 87111, 0);
        }

        public static string LV() {
            return CachedStrings[3614] ?? DecodeString(3614, 87111, 0);
        }

        public static string LW() {
            return CachedStrings[3615] ?? DecodeString(3615, 87111, 0);
        }

        public static string LX() {
            return CachedStrings[3616] ?? DecodeString(3616, 87111, 0);
        }

        public static string LY() {
            return CachedStrings[3617] ?? DecodeString(3617, 87111, 0);
        }

        public static string LZ() {
            return CachedStrings[3618] ?? DecodeString(3618, 87111, 0);
        }

        public static string Label101() {
            return CachedStrings[3619] ?? DecodeString(3619, 87111, 0);
        }

        public static string Label102() {
            return CachedStrings[3620] ?? DecodeString(3620, 87111, 0);
        }

        public static string Label103() {
            return CachedStrings[3621] ?? DecodeString(3621, 87111, 0);
        }

        public static string Label104() {
            return CachedStrings[3622] ?? DecodeString(3622, 87111, 0);
        }

        public static string Label105() {
            return CachedStrings[3623] ?? DecodeString(3623, 87111, 0);
        }

        public static string Label106() {
            return CachedStrings[3624] ?? DecodeString(3624, 87111, 0);
        }

        public static string Label107() {
            return CachedStrings[3625] ?? DecodeString(3625, 87111, 0);
        }

        public static string Label108() {
            return CachedStrings[3626] ?? DecodeString(3626, 87111, 0);
        }

        public static string Label201() {
            return CachedStrings[3627] ?? DecodeString(3627, 87111, 0);
        }

        public static string Label202() {
            return CachedStrings[3628] ?? DecodeString(3628, 87111, 0);
        }

        public static string Label203() {
            return CachedStrings[3629] ?? DecodeString(3629, 87111, 0);
        }

        public static string Label204() {
            return CachedStrings[3630] ?? DecodeString(3630, 87111, 0);
        }

        public static string Label205() {
            return CachedStrings[3631] ?? DecodeString(3631, 87111, 0);
        }

        public static string Label206() {
            return CachedStrings[3632] ?? DecodeString(3632, 87111, 0);
        }

        public static string Label207() {
            return CachedStrings[3633] ?? DecodeString(3633, 87111, 0);
        }

        public static string Label208() {
            return CachedStrings[3634] ?? DecodeString(3634, 87111, 0);
        }

        public static string LabelFirst() {
            return CachedStrings[3635] ?? DecodeString(3635, 87111, 0);
        }

        public static string LabelNone() {
            return CachedStrings[3636] ?? DecodeString(3636, 87111, 0);
        }

        public static string Layer() {
            return CachedStrings[3637] ?? DecodeString(3637, 87111, 0);
        }

        public static string Ld() {
            return CachedStrings[3638] ?? DecodeString(3638, 87111, 0);
        }

        public static string Le() {
            return CachedStrings[3639] ?? DecodeString(3639, 87111, 0);
        }

        public static string Lf() {
            return CachedStrings[3640] ?? DecodeString(3640, 87111, 0);
        }

        public static string Lg() {
            return CachedStrings[3641] ?? DecodeString(3641, 87111, 0);
        }

        public static string Lh() {
            return CachedStrings[3642] ?? DecodeString(3642, 87111, 0);
        }

        public static string Li() {
            return CachedStrings[3643] ?? DecodeString(3643, 87111, 0);
        }

        public static string LikeButtonName() {
            return CachedStrings[3644] ?? DecodeString(3644, 87111, 0);
        }

        public static string LikeDislikeEventPrefix() {
            return CachedStrings[3645] ?? DecodeString(3645, 87111, 0);
        }

        public static string ListSeparator() {
            return CachedStrings[3646] ?? DecodeString(3646, 87111, 0);
        }

        public static string Lj() {
            return CachedStrings[3647] ?? DecodeString(3647, 87111, 0);
        }

        public static string LoadedUserMessageName() {
            return CachedStrings[3648] ?? DecodeString(3648, 87111, 0);
        }

        public static string LoadingSpinnerName() {
            return CachedStrings[3649] ?? DecodeString(3649, 87111, 0);
        }

        public static string LogOutButtonName() {
            return CachedStrings[3650] ?? DecodeString(3650, 87111, 0);
        }

        public static string LoggedInStateName() {
            return CachedStrings[3651] ?? DecodeString(3651, 87111, 0);
        }

        public static string LoggedInViewName() {
            return CachedStrings[3652] ?? DecodeString(3652, 87111, 0);
        }

        public static string LoggedOutViewName() {
            return CachedStrings[3653] ?? DecodeString(3653, 87111, 0);
        }

        public static string LoginButtonName() {
            return CachedStrings[3654] ?? DecodeString(3654, 87111, 0);
        }

        public static string LoginInfo() {
            return CachedStrings[3655] ?? DecodeString(3655, 87111, 0);
        }

        public static string LoginInfoLabelName() {
            return CachedStrings[3656] ?? DecodeString(3656, 87111, 0);
        }

        public static string LoginPopupUxml() {
            return CachedStrings[3657] ?? DecodeString(3657, 87111, 0);
        }

        public static string LoginSessionQuery() {
            return CachedStrings[3658] ?? DecodeString(3658, 87111, 0);
        }

        public static string LoginStyles() {
            return CachedStrings[3659] ?? DecodeString(3659, 87111, 0);
        }

        public static string LogoutButtonName() {
            return CachedStrings[3660] ?? DecodeString(3660, 87111, 0);
        }

        public static string LowConfidenceMessageFormat() {
            return CachedStrings[3661] ?? DecodeString(3661, 87111, 0);
        }

        public static string Lp() {
            return CachedStrings[3662] ?? DecodeString(3662, 87111, 0);
        }

        public static string Lq() {
            return CachedStrings[3663] ?? DecodeString(3663, 87111, 0);
        }

        public static string Lr() {
            return CachedStrings[3664] ?? DecodeString(3664, 87111, 0);
        }

        public static string Ls() {
            return CachedStrings[3665] ?? DecodeString(3665, 87111, 0);
        }

        public static string Lt() {
            return CachedStrings[3666] ?? DecodeString(3666, 87111, 0);
        }

        public static string Lu() {
            return CachedStrings[3667] ?? DecodeString(3667, 87111, 0);
        }

        public static string Lv() {
            return CachedStrings[3668] ?? DecodeString(3668, 87111, 0);
        }

        public static string Lw() {
            return CachedStrings[3669] ?? DecodeString(3669, 87111, 0);
        }

        public static string Lx() {
            return CachedStrings[3670] ?? DecodeString(3670, 87111, 0);
        }

        public static string Ly() {
            return CachedStrings[3671] ?? DecodeString(3671, 87111, 0);
        }

        public static string Lz() {
            return CachedStrings[3672] ?? DecodeString(3672, 87111, 0);
        }

        public static string MB() {
            return CachedStrings[3673] ?? DecodeString(3673, 87111, 0);
        }

        public static string MC() {
            return CachedStrings[3674] ?? DecodeString(3674, 87111, 0);
        }

        public static string MD() {
            return CachedStrings[3675] ?? DecodeString(3675, 87111, 0);
        }

        public static string ME() {
            return CachedStrings[3676] ?? DecodeString(3676, 87111, 0);
        }

        public static string MF() {
            return CachedStrings[3677] ?? DecodeString(3677, 87111, 0);
        }

        public static string MG() {
            return CachedStrings[3678] ?? DecodeString(3678, 87111, 0);
        }

        public static string MH() {
            return CachedStrings[3679] ?? DecodeString(3679, 87111, 0);
        }

        public static string MI() {
            return CachedStrings[3680] ?? DecodeString(3680, 87111, 0);
        }

        public static string MJ() {
            return CachedStrings[3681] ?? DecodeString(3681, 87111, 0);
        }

        public static string MK() {
            return CachedStrings[3682] ?? DecodeString(3682, 87111, 0);
        }

        public static string ML() {
            return CachedStrings[3683] ?? DecodeString(3683, 87111, 0);
        }

        public static string MM() {
            return CachedStrings[3684] ?? DecodeString(3684, 87111, 0);
        }

        public static string MN() {
            return CachedStrings[3685] ?? DecodeString(3685, 87111, 0);
        }

        public static string MO() {
            return CachedStrings[3686] ?? DecodeString(3686, 87111, 0);
        }

        public static string MP() {
            return CachedStrings[3687] ?? DecodeString(3687, 87111, 0);
        }

        public static string MQ() {
            return CachedStrings[3688] ?? DecodeString(3688, 87111, 0);
        }

        public static string MR() {
            return CachedStrings[3689] ?? DecodeString(3689, 87111, 0);
        }

        public static string MS() {
            return CachedStrings[3690] ?? DecodeString(3690, 87111, 0);
        }

        public static string MT() {
            return CachedStrings[3691] ?? DecodeString(3691, 87111, 0);
        }

        public static string MU() {
            return CachedStrings[3692] ?? DecodeString(3692, 87111, 0);
        }

        public static string MV() {
            return CachedStrings[3693] ?? DecodeString(3693, 87111, 0);
        }

        public static string MW() {
            return CachedStrings[3694] ?? DecodeString(3694, 87111, 0);
        }

        public static string MX() {
            return CachedStrings[3695] ?? DecodeString(3695, 87111, 0);
        }

        public static string MY() {
            return CachedStrings[3696] ?? DecodeString(3696, 87111, 0);
        }

        public static string MZ() {
            return CachedStrings[3697] ?? DecodeString(3697, 87111, 0);
        }

        public static string MaterialAssetFilter() {
            return CachedStrings[3698] ?? DecodeString(3698, 87111, 0);
        }

        public static string MaterialDescriptionSuffix() {
            return CachedStrings[3699] ?? DecodeString(3699, 87111, 0);
        }

        public static string MaterialFileExtension() {
            return CachedStrings[3700] ?? DecodeString(3700, 87111, 0);
        }

        public static string MaterialIndexSeparator() {
            return CachedStrings[3701] ?? DecodeString(3701, 87111, 0);
        }

        public static string Mb() {
            return CachedStrings[3702] ?? DecodeString(3702, 87111, 0);
        }

        public static string Mc() {
            return CachedStrings[3703] ?? DecodeString(3703, 87111, 0);
        }

        public static string Md() {
            return CachedStrings[3704] ?? DecodeString(3704, 87111, 0);
        }

        public static string Me() {
            return CachedStrings[3705] ?? DecodeString(3705, 87111, 0);
        }

        public static string MessageEnd() {
            return CachedStrings[3706] ?? DecodeString(3706, 87111, 0);
        }

        public static string MessageUxmlPath() {
            return CachedStrings[3707] ?? DecodeString(3707, 87111, 0);
        }

        public static string Mf() {
            return CachedStrings[3708] ?? DecodeString(3708, 87111, 0);
        }

        public static string Mg() {
            return CachedStrings[3709] ?? DecodeString(3709, 87111, 0);
        }

        public static string Mh() {
            return CachedStrings[3710] ?? DecodeString(3710, 87111, 0);
        }

        public static string Mi() {
            return CachedStrings[3711] ?? DecodeString(3711, 87111, 0);
        }

        public static string MissingFieldsPrefix() {
            return CachedStrings[3712] ?? DecodeString(3712, 87111, 0);
        }

        public static string MissingFieldsSuffix() {
            return CachedStrings[3713] ?? DecodeString(3713, 87111, 0);
        }

        public static string MissingParamsSuffix() {
            return CachedStrings[3714] ?? DecodeString(3714, 87111, 0);
        }

        public static string Mj() {
            return CachedStrings[3715] ?? DecodeString(3715, 87111, 0);
        }

        public static string Mk() {
            return CachedStrings[3716] ?? DecodeString(3716, 87111, 0);
        }

        public static string Ml() {
            return CachedStrings[3717] ?? DecodeString(3717, 87111, 0);
        }

        public static string Mm() {
            return CachedStrings[3718] ?? DecodeString(3718, 87111, 0);
        }

        public static string Mn() {
            return CachedStrings[3719] ?? DecodeString(3719, 87111, 0);
        }

        public static string Mo() {
            return CachedStrings[3720] ?? DecodeString(3720, 87111, 0);
        }

        public static string ModeFirst() {
            return CachedStrings[3721] ?? DecodeString(3721, 87111, 0);
        }

        public static string ModeMessageFormat() {
            return CachedStrings[3722] ?? DecodeString(3722, 87111, 0);
        }

        public static string ModeSecond() {
            return CachedStrings[3723] ?? DecodeString(3723, 87111, 0);
        }

        public static string ModelAssetType() {
            return CachedStrings[3724] ?? DecodeString(3724, 87111, 0);
        }

        public static string ModelDescriptionSuffix() {
            return CachedStrings[3725] ?? DecodeString(3725, 87111, 0);
        }

        public static string ModelFileType() {
            return CachedStrings[3726] ?? DecodeString(3726, 87111, 0);
        }

        public static string Mp() {
            return CachedStrings[3727] ?? DecodeString(3727, 87111, 0);
        }

        public static string Mq() {
            return CachedStrings[3728] ?? DecodeString(3728, 87111, 0);
        }

        public static string Mr() {
            return CachedStrings[3729] ?? DecodeString(3729, 87111, 0);
        }

        public static string Ms() {
            return CachedStrings[3730] ?? DecodeString(3730, 87111, 0);
        }

        public static string Mt() {
            return CachedStrings[3731] ?? DecodeString(3731, 87111, 0);
        }

        public static string Mu() {
            return CachedStrings[3732] ?? DecodeString(3732, 87111, 0);
        }

        public static string MustNotBeNull() {
            return CachedStrings[3733] ?? DecodeString(3733, 87111, 0);
        }

        public static string Mv() {
            return CachedStrings[3734] ?? DecodeString(3734, 87111, 0);
        }

        public static string Mw() {
            return CachedStrings[3735] ?? DecodeString(3735, 87111, 0);
        }

        public static string Mx() {
            return CachedStrings[3736] ?? DecodeString(3736, 87111, 0);
        }

        public static string My() {
            return CachedStrings[3737] ?? DecodeString(3737, 87111, 0);
        }

        public static string Mz() {
            return CachedStrings[3738] ?? DecodeString(3738, 87111, 0);
        }

        public static string N() {
            return CachedStrings[3739] ?? DecodeString(3739, 87111, 0);
        }

        public static string NA() {
            return CachedStrings[3740] ?? DecodeString(3740, 87111, 0);
        }

        public static string NP() {
            return CachedStrings[3741] ?? DecodeString(3741, 87111, 0);
        }

        public static string NQ() {
            return CachedStrings[3742] ?? DecodeString(3742, 87111, 0);
        }

        public static string NR() {
            return CachedStrings[3743] ?? DecodeString(3743, 87111, 0);
        }

        public static string NS() {
            return CachedStrings[3744] ?? DecodeString(3744, 87111, 0);
        }

        public static string NT() {
            return CachedStrings[3745] ?? DecodeString(3745, 87111, 0);
        }

        public static string NW() {
            return CachedStrings[3746] ?? DecodeString(3746, 87111, 0);
        }

        public static string NX() {
            return CachedStrings[3747] ?? DecodeString(3747, 87111, 0);
        }

        public static string NY() {
            return CachedStrings[3748] ?? DecodeString(3748, 87111, 0);
        }

        public static string NZ() {
            return CachedStrings[3749] ?? DecodeString(3749, 87111, 0);
        }

        public static string Na() {
            return CachedStrings[3750] ?? DecodeString(3750, 87111, 0);
        }

        public static string Ne() {
            return CachedStrings[3751] ?? DecodeString(3751, 87111, 0);
        }

        public static string NewLine() {
            return CachedStrings[3752] ?? DecodeString(3752, 87111, 0);
        }

        public static string No() {
            return CachedStrings[3753] ?? DecodeString(3753, 87111, 0);
        }

        public static string NoDataName() {
            return CachedStrings[3754] ?? DecodeString(3754, 87111, 0);
        }

        public static string NoSceneTargetsSpecified() {
            return CachedStrings[3755] ?? DecodeString(3755, 87111, 0);
        }

        public static string NoSelection() {
            return CachedStrings[3756] ?? DecodeString(3756, 87111, 0);
        }

        public static string NoTargetsSpecified() {
            return CachedStrings[3757] ?? DecodeString(3757, 87111, 0);
        }

        public static string NotAvailable() {
            return CachedStrings[3758] ?? DecodeString(3758, 87111, 0);
        }

        public static string Np() {
            return CachedStrings[3759] ?? DecodeString(3759, 87111, 0);
        }

        public static string Nq() {
            return CachedStrings[3760] ?? DecodeString(3760, 87111, 0);
        }

        public static string Nr() {
            return CachedStrings[3761] ?? DecodeString(3761, 87111, 0);
        }

        public static string Ns() {
            return CachedStrings[3762] ?? DecodeString(3762, 87111, 0);
        }

        public static string Null() {
            return CachedStrings[3763] ?? DecodeString(3763, 87111, 0);
        }

        public static string NullLabel() {
            return CachedStrings[3764] ?? DecodeString(3764, 87111, 0);
        }

        public static string NullPathText() {
            return CachedStrings[3765] ?? DecodeString(3765, 87111, 0);
        }

        public static string Nw() {
            return CachedStrings[3766] ?? DecodeString(3766, 87111, 0);
        }

        public static string Nx() {
            return CachedStrings[3767] ?? DecodeString(3767, 87111, 0);
        }

        public static string Ny() {
            return CachedStrings[3768] ?? DecodeString(3768, 87111, 0);
        }

        public static string Nz() {
            return CachedStrings[3769] ?? DecodeString(3769, 87111, 0);
        }

        public static string OP() {
            return CachedStrings[3770] ?? DecodeString(3770, 87111, 0);
        }

        public static string ObjectPath() {
            return CachedStrings[3771] ?? DecodeString(3771, 87111, 0);
        }

        public static string ObjectType() {
            return CachedStrings[3772] ?? DecodeString(3772, 87111, 0);
        }

        public static string Op() {
            return CachedStrings[3773] ?? DecodeString(3773, 87111, 0);
        }

        public static string OpFindCode() {
            return CachedStrings[3774] ?? DecodeString(3774, 87111, 0);
        }

        public static string OpManageFilesContext() {
            return CachedStrings[3775] ?? DecodeString(3775, 87111, 0);
        }

        public static string OpManagePrefabsContext() {
            return CachedStrings[3776] ?? DecodeString(3776, 87111, 0);
        }

        public static string OpManageSceneContext() {
            return CachedStrings[3777] ?? DecodeString(3777, 87111, 0);
        }

        public static string OpMustBeInTheWrapper() {
            return CachedStrings[3778] ?? DecodeString(3778, 87111, 0);
        }

        public static string OpSearchFiles() {
            return CachedStrings[3779] ?? DecodeString(3779, 87111, 0);
        }

        public static string OpSearchPrefabs() {
            return CachedStrings[3780] ?? DecodeString(3780, 87111, 0);
        }

        public static string OpSearchScene() {
            return CachedStrings[3781] ?? DecodeString(3781, 87111, 0);
        }

        public static string OpTakeScreenshot() {
            return CachedStrings[3782] ?? DecodeString(3782, 87111, 0);
        }

        public static string OpTakeScreenshotOfPrefab() {
            return CachedStrings[3783] ?? DecodeString(3783, 87111, 0);
        }

        public static string OpeningLoginUrl() {
            return CachedStrings[3784] ?? DecodeString(3784, 87111, 0);
        }

        public static string OperationFieldName() {
            return CachedStrings[3785] ?? DecodeString(3785, 87111, 0);
        }

        public static string Ortho() {
            return CachedStrings[3786] ?? DecodeString(3786, 87111, 0);
        }

        public static string Ov() {
            return CachedStrings[3787] ?? DecodeString(3787, 87111, 0);
        }

        public static string Oy() {
            return CachedStrings[3788] ?? DecodeString(3788, 87111, 0);
        }

        public static string P() {
            return CachedStrings[3789] ?? DecodeString(3789, 87111, 0);
        }

        public static string PH() {
            return CachedStrings[3790] ?? DecodeString(3790, 87111, 0);
        }

        public static string PM() {
            return CachedStrings[3791] ?? DecodeString(3791, 87111, 0);
        }

        public static string PN() {
            return CachedStrings[3792] ?? DecodeString(3792, 87111, 0);
        }

        public static string PO() {
            return CachedStrings[3793] ?? DecodeString(3793, 87111, 0);
        }

        public static string PP() {
            return CachedStrings[3794] ?? DecodeString(3794, 87111, 0);
        }

        public static string PQ() {
            return CachedStrings[3795] ?? DecodeString(3795, 87111, 0);
        }

        public static string PR() {
            return CachedStrings[3796] ?? DecodeString(3796, 87111, 0);
        }

        public static string PS() {
            return CachedStrings[3797] ?? DecodeString(3797, 87111, 0);
        }

        public static string PSA_NO_ENT_NULL() {
            return CachedStrings[3798] ?? DecodeString(3798, 87111, 0);
        }

        public static string PSA_NO_ENT_NULL2() {
            return CachedStrings[3799] ?? DecodeString(3799, 87111, 0);
        }

        public static string PSA_NO_UPD_PAUSED() {
            return CachedStrings[3800] ?? DecodeString(3800, 87111, 0);
        }

        public static string PT() {
            return CachedStrings[3801] ?? DecodeString(3801, 87111, 0);
        }

        public static string PU() {
            return CachedStrings[3802] ?? DecodeString(3802, 87111, 0);
        }

        public static string PV() {
            return CachedStrings[3803] ?? DecodeString(3803, 87111, 0);
        }

        public static string PW() {
            return CachedStrings[3804] ?? DecodeString(3804, 87111, 0);
        }

        public static string ParameterSeparator() {
            return CachedStrings[3805] ?? DecodeString(3805, 87111, 0);
        }

        public static string PathLookupMessageEnd() {
            return CachedStrings[3806] ?? DecodeString(3806, 87111, 0);
        }

        public static string PathLookupMessageStart() {
            return CachedStrings[3807] ?? DecodeString(3807, 87111, 0);
        }

        public static string Payload() {
            return CachedStrings[3808] ?? DecodeString(3808, 87111, 0);
        }

        public static string PayloadMissingSuffix() {
            return CachedStrings[3809] ?? DecodeString(3809, 87111, 0);
        }

        public static string PendingContainerName() {
            return CachedStrings[3810] ?? DecodeString(3810, 87111, 0);
        }

        public static string Persp() {
            return CachedStrings[3811] ?? DecodeString(3811, 87111, 0);
        }

        public static string Pg() {
            return CachedStrings[3812] ?? DecodeString(3812, 87111, 0);
        }

        public static string Pj() {
            return CachedStrings[3813] ?? DecodeString(3813, 87111, 0);
        }

        public static string Pk() {
            return CachedStrings[3814] ?? DecodeString(3814, 87111, 0);
        }

        public static string Pl() {
            return CachedStrings[3815] ?? DecodeString(3815, 87111, 0);
        }

        public static string Pm() {
            return CachedStrings[3816] ?? DecodeString(3816, 87111, 0);
        }

        public static string Pn() {
            return CachedStrings[3817] ?? DecodeString(3817, 87111, 0);
        }

        public static string Po() {
            return CachedStrings[3818] ?? DecodeString(3818, 87111, 0);
        }

        public static string Pp() {
            return CachedStrings[3819] ?? DecodeString(3819, 87111, 0);
        }

        public static string Pq() {
            return CachedStrings[3820] ?? DecodeString(3820, 87111, 0);
        }

        public static string Pr() {
            return CachedStrings[3821] ?? DecodeString(3821, 87111, 0);
        }

        public static string PremiumTierKeyword() {
            return CachedStrings[3822] ?? DecodeString(3822, 87111, 0);
        }

        public static string ProcessingCommand() {
            return CachedStrings[3823] ?? DecodeString(3823, 87111, 0);
        }

        public static string ProcessingErrorPrefix() {
            return CachedStrings[3824] ?? DecodeString(3824, 87111, 0);
        }

        public static string ProcessingFailedFormat() {
            return CachedStrings[3825] ?? DecodeString(3825, 87111, 0);
        }

        public static string ProgressBarActiveClassName() {
            return CachedStrings[3826] ?? DecodeString(3826, 87111, 0);
        }

        public static string ProgressBarInactiveClassName() {
            return CachedStrings[3827] ?? DecodeString(3827, 87111, 0);
        }

        public static string ProjectDescriptionFieldName() {
            return CachedStrings[3828] ?? DecodeString(3828, 87111, 0);
        }

        public static string ProjectSettings_TagsAndLayersFileName() {
            return CachedStrings[3829] ?? DecodeString(3829, 87111, 0);
        }

        public static string ProjectionOrthographic() {
            return CachedStrings[3830] ?? DecodeString(3830, 87111, 0);
        }

        public static string PromptCategorizationFormat() {
            return CachedStrings[3831] ?? DecodeString(3831, 87111, 0);
        }

        public static string PromptContainerName() {
            return CachedStrings[3832] ?? DecodeString(3832, 87111, 0);
        }

        public static string Ps() {
            return CachedStrings[3833] ?? DecodeString(3833, 87111, 0);
        }

        public static string Pt() {
            return CachedStrings[3834] ?? DecodeString(3834, 87111, 0);
        }

        public static string Pu() {
            return CachedStrings[3835] ?? DecodeString(3835, 87111, 0);
        }

        public static string Pv() {
            return CachedStrings[3836] ?? DecodeString(3836, 87111, 0);
        }

        public static string Q() {
            return CachedStrings[3837] ?? DecodeString(3837, 87111, 0);
        }

        public static string QA() {
            return CachedStrings[3838] ?? DecodeString(3838, 87111, 0);
        }

        public static string QB() {
            return CachedStrings[3839] ?? DecodeString(3839, 87111, 0);
        }

        public static string QC() {
            return CachedStrings[3840] ?? DecodeString(3840, 87111, 0);
        }

        public static string QD() {
            return CachedStrings[3841] ?? DecodeString(3841, 87111, 0);
        }

        public static string QE() {
            return CachedStrings[3842] ?? DecodeString(3842, 87111, 0);
        }

        public static string QF() {
            return CachedStrings[3843] ?? DecodeString(3843, 87111, 0);
        }

        public static string QG() {
            return CachedStrings[3844] ?? DecodeString(3844, 87111, 0);
        }

        public static string QH() {
            return CachedStrings[3845] ?? DecodeString(3845, 87111, 0);
        }

        public static string QI() {
            return CachedStrings[3846] ?? DecodeString(3846, 87111, 0);
        }

        public static string QJ() {
            return CachedStrings[3847] ?? DecodeString(3847, 87111, 0);
        }

        public static string QK() {
            return CachedStrings[3848] ?? DecodeString(3848, 87111, 0);
        }

        public static string QL() {
            return CachedStrings[3849] ?? DecodeString(3849, 87111, 0);
        }

        public static string QM() {
            return CachedStrings[3850] ?? DecodeString(3850, 87111, 0);
        }

        public static string QN() {
            return CachedStrings[3851] ?? DecodeString(3851, 87111, 0);
        }

        public static string QO() {
            return CachedStrings[3852] ?? DecodeString(3852, 87111, 0);
        }

        public static string QP() {
            return CachedStrings[3853] ?? DecodeString(3853, 87111, 0);
        }

        public static string QQ() {
            return CachedStrings[3854] ?? DecodeString(3854, 87111, 0);
        }

        public static string QR() {
            return CachedStrings[3855] ?? DecodeString(3855, 87111, 0);
        }

        public static string QS() {
            return CachedStrings[3856] ?? DecodeString(3856, 87111, 0);
        }

        public static string QT() {
            return CachedStrings[3857] ?? DecodeString(3857, 87111, 0);
        }

        public static string QU() {
            return CachedStrings[3858] ?? DecodeString(3858, 87111, 0);
        }

        public static string QV() {
            return CachedStrings[3859] ?? DecodeString(3859, 87111, 0);
        }

        public static string QW() {
            return CachedStrings[3860] ?? DecodeString(3860, 87111, 0);
        }

        public static string Qa() {
            return CachedStrings[3861] ?? DecodeString(3861, 87111, 0);
        }

        public static string Qb() {
            return CachedStrings[3862] ?? DecodeString(3862, 87111, 0);
        }

        public static string Qc() {
            return CachedStrings[3863] ?? DecodeString(3863, 87111, 0);
        }

        public static string Qd() {
            return CachedStrings[3864] ?? DecodeString(3864, 87111, 0);
        }

        public static string Qe() {
            return CachedStrings[3865] ?? DecodeString(3865, 87111, 0);
        }

        public static string Qf() {
            return CachedStrings[3866] ?? DecodeString(3866, 87111, 0);
        }

        public static string Qg() {
            return CachedStrings[3867] ?? DecodeString(3867, 87111, 0);
        }

        public static string Qh() {
            return CachedStrings[3868] ?? DecodeString(3868, 87111, 0);
        }

        public static string Qi() {
            return CachedStrings[3869] ?? DecodeString(3869, 87111, 0);
        }

        public static string Qj() {
            return CachedStrings[3870] ?? DecodeString(3870, 87111, 0);
        }

        public static string Qk() {
            return CachedStrings[3871] ?? DecodeString(3871, 87111, 0);
        }

        public static string Ql() {
            return CachedStrings[3872] ?? DecodeString(3872, 87111, 0);
        }

        public static string Qm() {
            return CachedStrings[3873] ?? DecodeString(3873, 87111, 0);
        }

        public static string Qn() {
            return CachedStrings[3874] ?? DecodeString(3874, 87111, 0);
        }

        public static string Qo() {
            return CachedStrings[3875] ?? DecodeString(3875, 87111, 0);
        }

        public static string Qp() {
            return CachedStrings[3876] ?? DecodeString(3876, 87111, 0);
        }

        public static string Qq() {
            return CachedStrings[3877] ?? DecodeString(3877, 87111, 0);
        }

        public static string Qr() {
            return CachedStrings[3878] ?? DecodeString(3878, 87111, 0);
        }

        public static string Qs() {
            return CachedStrings[3879] ?? DecodeString(3879, 87111, 0);
        }

        public static string Qt() {
            return CachedStrings[3880] ?? DecodeString(3880, 87111, 0);
        }

        public static string Qu() {
            return CachedStrings[3881] ?? DecodeString(3881, 87111, 0);
        }

        public static string QuaternaryExtension() {
            return CachedStrings[3882] ?? DecodeString(3882, 87111, 0);
        }

        public static string QuinaryExtension() {
            return CachedStrings[3883] ?? DecodeString(3883, 87111, 0);
        }

        public static string Qv() {
            return CachedStrings[3884] ?? DecodeString(3884, 87111, 0);
        }

        public static string R() {
            return CachedStrings[3885] ?? DecodeString(3885, 87111, 0);
        }

        public static string RA() {
            return CachedStrings[3886] ?? DecodeString(3886, 87111, 0);
        }

        public static string RB() {
            return CachedStrings[3887] ?? DecodeString(3887, 87111, 0);
        }

        public static string RC() {
            return CachedStrings[3888] ?? DecodeString(3888, 87111, 0);
        }

        public static string RD() {
            return CachedStrings[3889] ?? DecodeString(3889, 87111, 0);
        }

        public static string RP() {
            return CachedStrings[3890] ?? DecodeString(3890, 87111, 0);
        }

        public static string RQ() {
            return CachedStrings[3891] ?? DecodeString(3891, 87111, 0);
        }

        public static string RR() {
            return CachedStrings[3892] ?? DecodeString(3892, 87111, 0);
        }

        public static string RS() {
            return CachedStrings[3893] ?? DecodeString(3893, 87111, 0);
        }

        public static string RT() {
            return CachedStrings[3894] ?? DecodeString(3894, 87111, 0);
        }

        public static string RU() {
            return CachedStrings[3895] ?? DecodeString(3895, 87111, 0);
        }

        public static string Ra() {
            return CachedStrings[3896] ?? DecodeString(3896, 87111, 0);
        }

        public static string Rb() {
            return CachedStrings[3897] ?? DecodeString(3897, 87111, 0);
        }

        public static string Rc() {
            return CachedStrings[3898] ?? DecodeString(3898, 87111, 0);
        }

        public static string RecoveryMetaObjectId() {
            return CachedStrings[3899] ?? DecodeString(3899, 87111, 0);
        }

        public static string ReferenceButtonName() {
            return CachedStrings[3900] ?? DecodeString(3900, 87111, 0);
        }

        public static string ReferenceElementName() {
            return CachedStrings[3901] ?? DecodeString(3901, 87111, 0);
        }

        public static string ReferenceIconName() {
            return CachedStrings[3902] ?? DecodeString(3902, 87111, 0);
        }

        public static string ReferenceImageName() {
            return CachedStrings[3903] ?? DecodeString(3903, 87111, 0);
        }

        public static string ReferenceLabelName() {
            return CachedStrings[3904] ?? DecodeString(3904, 87111, 0);
        }

        public static string RegistryMissing() {
            return CachedStrings[3905] ?? DecodeString(3905, 87111, 0);
        }

        public static string RenderTexture() {
            return CachedStrings[3906] ?? DecodeString(3906, 87111, 0);
        }

        public static string ResetDateInfo() {
            return CachedStrings[3907] ?? DecodeString(3907, 87111, 0);
        }

        public static string ResetDateSuffix() {
            return CachedStrings[3908] ?? DecodeString(3908, 87111, 0);
        }

        public static string ResponseContainerName() {
            return CachedStrings[3909] ?? DecodeString(3909, 87111, 0);
        }

        public static string ResponseSeparator() {
            return CachedStrings[3910] ?? DecodeString(3910, 87111, 0);
        }

        public static string ResponseTextKey() {
            return CachedStrings[3911] ?? DecodeString(3911, 87111, 0);
        }

        public static string ReviewContainerName() {
            return CachedStrings[3912] ?? DecodeString(3912, 87111, 0);
        }

        public static string Ro() {
            return CachedStrings[3913] ?? DecodeString(3913, 87111, 0);
        }

        public static string Rp() {
            return CachedStrings[3914] ?? DecodeString(3914, 87111, 0);
        }

        public static string Rq() {
            return CachedStrings[3915] ?? DecodeString(3915, 87111, 0);
        }

        public static string Rr() {
            return CachedStrings[3916] ?? DecodeString(3916, 87111, 0);
        }

        public static string Rs() {
            return CachedStrings[3917] ?? DecodeString(3917, 87111, 0);
        }

        public static string Rt() {
            return CachedStrings[3918] ?? DecodeString(3918, 87111, 0);
        }

        public static string Ru() {
            return CachedStrings[3919] ?? DecodeString(3919, 87111, 0);
        }

        public static string S() {
            return CachedStrings[3920] ?? DecodeString(3920, 87111, 0);
        }

        public static string SA() {
            return CachedStrings[3921] ?? DecodeString(3921, 87111, 0);
        }

        public static string SB() {
            return CachedStrings[3922] ?? DecodeString(3922, 87111, 0);
        }

        public static string SC() {
            return CachedStrings[3923] ?? DecodeString(3923, 87111, 0);
        }

        public static string SD() {
            return CachedStrings[3924] ?? DecodeString(3924, 87111, 0);
        }

        public static string SE() {
            return CachedStrings[3925] ?? DecodeString(3925, 87111, 0);
        }

        public static string SF() {
            return CachedStrings[3926] ?? DecodeString(3926, 87111, 0);
        }

        public static string SFieldOfView() {
            return CachedStrings[3927] ?? DecodeString(3927, 87111, 0);
        }

        public static string SG() {
            return CachedStrings[3928] ?? DecodeString(3928, 87111, 0);
        }

        public static string SH() {
            return CachedStrings[3929] ?? DecodeString(3929, 87111, 0);
        }

        public static string SHeight() {
            return CachedStrings[3930] ?? DecodeString(3930, 87111, 0);
        }

        public static string SI() {
            return CachedStrings[3931] ?? DecodeString(3931, 87111, 0);
        }

        public static string SJ() {
            return CachedStrings[3932] ?? DecodeString(3932, 87111, 0);
        }

        public static string SK() {
            return CachedStrings[3933] ?? DecodeString(3933, 87111, 0);
        }

        public static string SL() {
            return CachedStrings[3934] ?? DecodeString(3934, 87111, 0);
        }

        public static string SM() {
            return CachedStrings[3935] ?? DecodeString(3935, 87111, 0);
        }

        public static string SN() {
            return CachedStrings[3936] ?? DecodeString(3936, 87111, 0);
        }

        public static string SO() {
            return CachedStrings[3937] ?? DecodeString(3937, 87111, 0);
        }

        public static string SOutputKind() {
            return CachedStrings[3938] ?? DecodeString(3938, 87111, 0);
        }

        public static string SP() {
            return CachedStrings[3939] ?? DecodeString(3939, 87111, 0);
        }

        public static string SPaddingMultiplier() {
            return CachedStrings[3940] ?? DecodeString(3940, 87111, 0);
        }

        public static string SProjection() {
            return CachedStrings[3941] ?? DecodeString(3941, 87111, 0);
        }

        public static string SQ() {
            return CachedStrings[3942] ?? DecodeString(3942, 87111, 0);
        }

        public static string SR() {
            return CachedStrings[3943] ?? DecodeString(3943, 87111, 0);
        }

        public static string SS() {
            return CachedStrings[3944] ?? DecodeString(3944, 87111, 0);
        }

        public static string ST() {
            return CachedStrings[3945] ?? DecodeString(3945, 87111, 0);
        }

        public static string SU() {
            return CachedStrings[3946] ?? DecodeString(3946, 87111, 0);
        }

        public static string SV() {
            return CachedStrings[3947] ?? DecodeString(3947, 87111, 0);
        }

        public static string SW() {
            return CachedStrings[3948] ?? DecodeString(3948, 87111, 0);
        }

        public static string SWidth() {
            return CachedStrings[3949] ?? DecodeString(3949, 87111, 0);
        }

        public static string SX() {
            return CachedStrings[3950] ?? DecodeString(3950, 87111, 0);
        }

        public static string SY() {
            return CachedStrings[3951] ?? DecodeString(3951, 87111, 0);
        }

        public static string SZ() {
            return CachedStrings[3952] ?? DecodeString(3952, 87111, 0);
        }

        public static string Sa() {
            return CachedStrings[3953] ?? DecodeString(3953, 87111, 0);
        }

        public static string Sb() {
            return CachedStrings[3954] ?? DecodeString(3954, 87111, 0);
        }

        public static string ScanErrorPrefix() {
            return CachedStrings[3955] ?? DecodeString(3955, 87111, 0);
        }

        public static string ScanFailed() {
            return CachedStrings[3956] ?? DecodeString(3956, 87111, 0);
        }

        public static string ScanFinished() {
            return CachedStrings[3957] ?? DecodeString(3957, 87111, 0);
        }

        public static string ScanLimitNotice() {
            return CachedStrings[3958] ?? DecodeString(3958, 87111, 0);
        }

        public static string ScanStarted() {
            return CachedStrings[3959] ?? DecodeString(3959, 87111, 0);
        }

        public static string SceneObject() {
            return CachedStrings[3960] ?? DecodeString(3960, 87111, 0);
        }

        public static string ScenePatchKey() {
            return CachedStrings[3961] ?? DecodeString(3961, 87111, 0);
        }

        public static string ScreenshotIdSeed() {
            return CachedStrings[3962] ?? DecodeString(3962, 87111, 0);
        }

        public static string ScreenshotObject() {
            return CachedStrings[3963] ?? DecodeString(3963, 87111, 0);
        }

        public static string ScriptCompileCheckCompileFailedPrefix() {
            return CachedStrings[3964] ?? DecodeString(3964, 87111, 0);
        }

        public static string ScriptCompileCheckCouldNotReadPrefix() {
            return CachedStrings[3965] ?? DecodeString(3965, 87111, 0);
        }

        public static string ScriptCompileCheckCouldNotReadSeparator() {
            return CachedStrings[3966] ?? DecodeString(3966, 87111, 0);
        }

        public static string ScriptCompileCheckCouldNotResolvePrefix() {
            return CachedStrings[3967] ?? DecodeString(3967, 87111, 0);
        }

        public static string ScriptCompileCheckCouldNotResolveSeparator() {
            return CachedStrings[3968] ?? DecodeString(3968, 87111, 0);
        }

        public static string ScriptCompileCheckFileUtilsMissing() {
            return CachedStrings[3969] ?? DecodeString(3969, 87111, 0);
        }

        public static string ScriptDoesNotExistInModFile() {
            return CachedStrings[3970] ?? DecodeString(3970, 87111, 0);
        }

        public static string ScriptFetchFailedPrefix() {
            return CachedStrings[3971] ?? DecodeString(3971, 87111, 0);
        }

        public static string ScriptFetchFileUtilsMissing() {
            return CachedStrings[3972] ?? DecodeString(3972, 87111, 0);
        }

        public static string ScriptFetchMissingFileForPrefix() {
            return CachedStrings[3973] ?? DecodeString(3973, 87111, 0);
        }

        public static string ScriptFetchMissingFileForSuffix() {
            return CachedStrings[3974] ?? DecodeString(3974, 87111, 0);
        }

        public static string ScriptFetchRequiresEither() {
            return CachedStrings[3975] ?? DecodeString(3975, 87111, 0);
        }

        public static string ScriptHeaderSuffix() {
            return CachedStrings[3976] ?? DecodeString(3976, 87111, 0);
        }

        public static string Sd() {
            return CachedStrings[3977] ?? DecodeString(3977, 87111, 0);
        }

        public static string Se() {
            return CachedStrings[3978] ?? DecodeString(3978, 87111, 0);
        }

        public static string SearchAreaSelectorActiveScene() {
            return CachedStrings[3979] ?? DecodeString(3979, 87111, 0);
        }

        public static string SearchAreaSelectorNotFound() {
            return CachedStrings[3980] ?? DecodeString(3980, 87111, 0);
        }

        public static string SearchAreaSelectorSceneIdPrefix() {
            return CachedStrings[3981] ?? DecodeString(3981, 87111, 0);
        }

        public static string SearchQueryPrefixScene() {
            return CachedStrings[3982] ?? DecodeString(3982, 87111, 0);
        }

        public static string SearchQuerySceneFilter() {
            return CachedStrings[3983] ?? DecodeString(3983, 87111, 0);
        }

        public static string SecondaryExtension() {
            return CachedStrings[3984] ?? DecodeString(3984, 87111, 0);
        }

        public static string SelectedClassName() {
            return CachedStrings[3985] ?? DecodeString(3985, 87111, 0);
        }

        public static string SelectedOptionClass() {
            return CachedStrings[3986] ?? DecodeString(3986, 87111, 0);
        }

        public static string SelectedReportErrorPrefix() {
            return CachedStrings[3987] ?? DecodeString(3987, 87111, 0);
        }

        public static string SelectedReportFailed() {
            return CachedStrings[3988] ?? DecodeString(3988, 87111, 0);
        }

        public static string Separator() {
            return CachedStrings[3989] ?? DecodeString(3989, 87111, 0);
        }

        public static string SettingsUxmlPath() {
            return CachedStrings[3990] ?? DecodeString(3990, 87111, 0);
        }

        public static string Sf() {
            return CachedStrings[3991] ?? DecodeString(3991, 87111, 0);
        }

        public static string Sg() {
            return CachedStrings[3992] ?? DecodeString(3992, 87111, 0);
        }

        public static string Sh() {
            return CachedStrings[3993] ?? DecodeString(3993, 87111, 0);
        }

        public static string Si() {
            return CachedStrings[3994] ?? DecodeString(3994, 87111, 0);
        }

        public static string SideSecond() {
            return CachedStrings[3995] ?? DecodeString(3995, 87111, 0);
        }

        public static string Sj() {
            return CachedStrings[3996] ?? DecodeString(3996, 87111, 0);
        }

        public static string Sk() {
            return CachedStrings[3997] ?? DecodeString(3997, 87111, 0);
        }

        public static string Sl() {
            return CachedStrings[3998] ?? DecodeString(3998, 87111, 0);
        }

        public static string Sm() {
            return CachedStrings[3999] ?? DecodeString(3999, 87111, 0);
        }

        public static string Sn() {
            return CachedStrings[4000] ?? DecodeString(4000, 87111, 0);
        }

        public static string So() {
            return CachedStrings[4001] ?? DecodeString(4001, 87111, 0);
        }

        public static string SolutionSummaryLabel() {
            return CachedStrings[4002] ?? DecodeString(4002, 87111, 0);
        }

        public static string Sp() {
            return CachedStrings[4003] ?? DecodeString(4003, 87111, 0);
        }

        public static string Sq() {
            return CachedStrings[4004] ?? DecodeString(4004, 87111, 0);
        }

        public static string Sr() {
            return CachedStrings[4005] ?? DecodeString(4005, 87111, 0);
        }

        public static string Ss() {
            return CachedStrings[4006] ?? DecodeString(4006, 87111, 0);
        }

        public static string St() {
            return CachedStrings[4007] ?? DecodeString(4007, 87111, 0);
        }

        public static string Su() {
            return CachedStrings[4008] ?? DecodeString(4008, 87111, 0);
        }

        public static string SubscriptionLabelName() {
            return CachedStrings[4009] ?? DecodeString(4009, 87111, 0);
        }

        public static string SuccessMessageCapturedDepthScreenshot() {
            return CachedStrings[4010] ?? DecodeString(4010, 87111, 0);
        }

        public static string SuccessMessageCapturedFallbackDepthScreenshot() {
            return CachedStrings[4011] ?? DecodeString(4011, 87111, 0);
        }

        public static string SummaryIdLabel() {
            return CachedStrings[4012] ?? DecodeString(4012, 87111, 0);
        }

        public static string SummaryPathLabel() {
            return CachedStrings[4013] ?? DecodeString(4013, 87111, 0);
        }

        public static string SupportedExtension1() {
            return CachedStrings[4014] ?? DecodeString(4014, 87111, 0);
        }

        public static string SupportedExtension10() {
            return CachedStrings[4015] ?? DecodeString(4015, 87111, 0);
        }

        public static string SupportedExtension11() {
            return CachedStrings[4016] ?? DecodeString(4016, 87111, 0);
        }

        public static string SupportedExtension12() {
            return CachedStrings[4017] ?? DecodeString(4017, 87111, 0);
        }

        public static string SupportedExtension13() {
            return CachedStrings[4018] ?? DecodeString(4018, 87111, 0);
        }

        public static string SupportedExtension14() {
            return CachedStrings[4019] ?? DecodeString(4019, 87111, 0);
        }

        public static string SupportedExtension15() {
            return CachedStrings[4020] ?? DecodeString(4020, 87111, 0);
        }

        public static string SupportedExtension16() {
            return CachedStrings[4021] ?? DecodeString(4021, 87111, 0);
        }

        public static string SupportedExtension17() {
            return CachedStrings[4022] ?? DecodeString(4022, 87111, 0);
        }

        public static string SupportedExtension18() {
            return CachedStrings[4023] ?? DecodeString(4023, 87111, 0);
        }

        public static string SupportedExtension19() {
            return CachedStrings[4024] ?? DecodeString(4024, 87111, 0);
        }

        public static string SupportedExtension2() {
            return CachedStrings[4025] ?? DecodeString(4025, 87111, 0);
        }

        public static string SupportedExtension20() {
            return CachedStrings[4026] ?? DecodeString(4026, 87111, 0);
        }

        public static string SupportedExtension21() {
            return CachedStrings[4027] ?? DecodeString(4027, 87111, 0);
        }

        public static string SupportedExtension3() {
            return CachedStrings[4028] ?? DecodeString(4028, 87111, 0);
        }

        public static string SupportedExtension4() {
            return CachedStrings[4029] ?? DecodeString(4029, 87111, 0);
        }

        public static string SupportedExtension5() {
            return CachedStrings[4030] ?? DecodeString(4030, 87111, 0);
        }

        public static string SupportedExtension6() {
            return CachedStrings[4031] ?? DecodeString(4031, 87111, 0);
        }

        public static string SupportedExtension7() {
            return CachedStrings[4032] ?? DecodeString(4032, 87111, 0);
        }

        public static string SupportedExtension8() {
            return CachedStrings[4033] ?? DecodeString(4033, 87111, 0);
        }

        public static string SupportedExtension9() {
            return CachedStrings[4034] ?? DecodeString(4034, 87111, 0);
        }

        public static string Sv() {
            return CachedStrings[4035] ?? DecodeString(4035, 87111, 0);
        }

        public static string Sw() {
            return CachedStrings[4036] ?? DecodeString(4036, 87111, 0);
        }

        public static string Sx() {
            return CachedStrings[4037] ?? DecodeString(4037, 87111, 0);
        }

        public static string Sy() {
            return CachedStrings[4038] ?? DecodeString(4038, 87111, 0);
        }

        public static string SyncingOverlayName() {
            return CachedStrings[4039] ?? DecodeString(4039, 87111, 0);
        }

        public static string Sz() {
            return CachedStrings[4040] ?? DecodeString(4040, 87111, 0);
        }

        public static string T() {
            return CachedStrings[4041] ?? DecodeString(4041, 87111, 0);
        }

        public static string TG() {
            return CachedStrings[4042] ?? DecodeString(4042, 87111, 0);
        }

        public static string TZ() {
            return CachedStrings[4043] ?? DecodeString(4043, 87111, 0);
        }

        public static string Ta() {
            return CachedStrings[4044] ?? DecodeString(4044, 87111, 0);
        }

        public static string Tag() {
            return CachedStrings[4045] ?? DecodeString(4045, 87111, 0);
        }

        public static string TagManager_LayersPropertyName() {
            return CachedStrings[4046] ?? DecodeString(4046, 87111, 0);
        }

        public static string TagManager_TagsPropertyName() {
            return CachedStrings[4047] ?? DecodeString(4047, 87111, 0);
        }

        public static string TargetCannotBeEmpty() {
            return CachedStrings[4048] ?? DecodeString(4048, 87111, 0);
        }

        public static string TargetMustBePrefab() {
            return CachedStrings[4049] ?? DecodeString(4049, 87111, 0);
        }

        public static string TargetNotFound() {
            return CachedStrings[4050] ?? DecodeString(4050, 87111, 0);
        }

        public static string TerrainRequestNotExist() {
            return CachedStrings[4051] ?? DecodeString(4051, 87111, 0);
        }

        public static string TertiaryExtension() {
            return CachedStrings[4052] ?? DecodeString(4052, 87111, 0);
        }

        public static string Texture2D() {
            return CachedStrings[4053] ?? DecodeString(4053, 87111, 0);
        }

        public static string Texture2DArray() {
            return CachedStrings[4054] ?? DecodeString(4054, 87111, 0);
        }

        public static string TextureAssetFilter() {
            return CachedStrings[4055] ?? DecodeString(4055, 87111, 0);
        }

        public static string TextureIndexSeparator() {
            return CachedStrings[4056] ?? DecodeString(4056, 87111, 0);
        }

        public static string Tg() {
            return CachedStrings[4057] ?? DecodeString(4057, 87111, 0);
        }

        public static string TicketCancelledMessage() {
            return CachedStrings[4058] ?? DecodeString(4058, 87111, 0);
        }

        public static string TicketErrorLogFormat() {
            return CachedStrings[4059] ?? DecodeString(4059, 87111, 0);
        }

        public static string TicketExeCancelRequested() {
            return CachedStrings[4060] ?? DecodeString(4060, 87111, 0);
        }

        public static string TicketExeCancelRequested1() {
            return CachedStrings[4061] ?? DecodeString(4061, 87111, 0);
        }

        public static string TicketExeCancelledMidway() {
            return CachedStrings[4062] ?? DecodeString(4062, 87111, 0);
        }

        public static string TicketExeEvaluateFailed() {
            return CachedStrings[4063] ?? DecodeString(4063, 87111, 0);
        }

        public static string TicketExeEvaluateSuccess() {
            return CachedStrings[4064] ?? DecodeString(4064, 87111, 0);
        }

        public static string TicketExeEvaluateSuccessNoCheck() {
            return CachedStrings[4065] ?? DecodeString(4065, 87111, 0);
        }

        public static string TicketExeLlmSupportAfterCreateFailed() {
            return CachedStrings[4066] ?? DecodeString(4066, 87111, 0);
        }

        public static string TicketExeScriptAssignLookupFailed1() {
            return CachedStrings[4067] ?? DecodeString(4067, 87111, 0);
        }

        public static string TicketExeScriptAssignLookupFailed2() {
            return CachedStrings[4068] ?? DecodeString(4068, 87111, 0);
        }

        public static string TicketExeScriptAssignResolvedCreated() {
            return CachedStrings[4069] ?? DecodeString(4069, 87111, 0);
        }

        public static string TicketExeScriptAssignResolvedCreated2() {
            return CachedStrings[4070] ?? DecodeString(4070, 87111, 0);
        }

        public static string TicketExeScriptAssignResolvedCreated3() {
            return CachedStrings[4071] ?? DecodeString(4071, 87111, 0);
        }

        public static string TicketExeTaskCancelled() {
            return CachedStrings[4072] ?? DecodeString(4072, 87111, 0);
        }

        public static string TicketExeTaskFaulted() {
            return CachedStrings[4073] ?? DecodeString(4073, 87111, 0);
        }

        public static string ToGenerateTerrain() {
            return CachedStrings[4074] ?? DecodeString(4074, 87111, 0);
        }

        public static string TokenDetailsName() {
            return CachedStrings[4075] ?? DecodeString(4075, 87111, 0);
        }

        public static string TokenResetDateLabelName() {
            return CachedStrings[4076] ?? DecodeString(4076, 87111, 0);
        }

        public static string TokensFormat() {
            return CachedStrings[4077] ?? DecodeString(4077, 87111, 0);
        }

        public static string TokensLeftLabelName() {
            return CachedStrings[4078] ?? DecodeString(4078, 87111, 0);
        }

        public static string ToolFirst() {
            return CachedStrings[4079] ?? DecodeString(4079, 87111, 0);
        }

        public static string ToolFourth() {
            return CachedStrings[4080] ?? DecodeString(4080, 87111, 0);
        }

        public static string ToolSecond() {
            return CachedStrings[4081] ?? DecodeString(4081, 87111, 0);
        }

        public static string ToolThird() {
            return CachedStrings[4082] ?? DecodeString(4082, 87111, 0);
        }

        public static string TreeHeader() {
            return CachedStrings[4083] ?? DecodeString(4083, 87111, 0);
        }

        public static string TruncatedNotice() {
            return CachedStrings[4084] ?? DecodeString(4084, 87111, 0);
        }

        public static string Tz() {
            return CachedStrings[4085] ?? DecodeString(4085, 87111, 0);
        }

        public static string U() {
            return CachedStrings[4086] ?? DecodeString(4086, 87111, 0);
        }

        public static string UR() {
            return CachedStrings[4087] ?? DecodeString(4087, 87111, 0);
        }

        public static string US() {
            return CachedStrings[4088] ?? DecodeString(4088, 87111, 0);
        }

        public static string UT() {
            return CachedStrings[4089] ?? DecodeString(4089, 87111, 0);
        }

        public static string UU() {
            return CachedStrings[4090] ?? DecodeString(4090, 87111, 0);
        }

        public static string UV() {
            return CachedStrings[4091] ?? DecodeString(4091, 87111, 0);
        }

        public static string UW() {
            return CachedStrings[4092] ?? DecodeString(4092, 87111, 0);
        }

        public static string UX() {
            return CachedStrings[4093] ?? DecodeString(4093, 87111, 0);
        }

        public static string UY() {
            return CachedStrings[4094] ?? DecodeString(4094, 87111, 0);
        }

        public static string UZ() {
            return CachedStrings[4095] ?? DecodeString(4095, 87111, 0);
        }

        public static string Un() {
            return CachedStrings[4096] ?? DecodeString(4096, 87111, 0);
        }

        public static string UnknownId() {
            return CachedStrings[4097] ?? DecodeString(4097, 87111, 0);
        }

        public static string UnknownLabel() {
            return CachedStrings[4098] ?? DecodeString(4098, 87111, 0);
        }

        public static string Up() {
            return CachedStrings[4099] ?? DecodeString(4099, 87111, 0);
        }

        public static string UpdatingModel() {
            return CachedStrings[4100] ?? DecodeString(4100, 87111, 0);
        }

        public static string Uq() {
            return CachedStrings[4101] ?? DecodeString(4101, 87111, 0);
        }

        public static string Ur() {
            return CachedStrings[4102] ?? DecodeString(4102, 87111, 0);
        }

        public static string Us() {
            return CachedStrings[4103] ?? DecodeString(4103, 87111, 0);
        }

        public static string UserLabelName() {
            return CachedStrings[4104] ?? DecodeString(4104, 87111, 0);
        }

        public static string UserMessageLabelName() {
            return CachedStrings[4105] ?? DecodeString(4105, 87111, 0);
        }

        public static string UserMessageUxml() {
            return CachedStrings[4106] ?? DecodeString(4106, 87111, 0);
        }

        public static string UserRequestViewUxml() {
            return CachedStrings[4107] ?? DecodeString(4107, 87111, 0);
        }

        public static string Ut() {
            return CachedStrings[4108] ?? DecodeString(4108, 87111, 0);
        }

        public static string Uu() {
            return CachedStrings[4109] ?? DecodeString(4109, 87111, 0);
        }

        public static string Uv() {
            return CachedStrings[4110] ?? DecodeString(4110, 87111, 0);
        }

        public static string Uw() {
            return CachedStrings[4111] ?? DecodeString(4111, 87111, 0);
        }

        public static string Ux() {
            return CachedStrings[4112] ?? DecodeString(4112, 87111, 0);
        }

        public static string Uy() {
            return CachedStrings[4113] ?? DecodeString(4113, 87111, 0);
        }

        public static string Uz() {
            return CachedStrings[4114] ?? DecodeString(4114, 87111, 0);
        }

        public static string V() {
            return CachedStrings[4115] ?? DecodeString(4115, 87111, 0);
        }

        public static string VO() {
            return CachedStrings[4116] ?? DecodeString(4116, 87111, 0);
        }

        public static string VP() {
            return CachedStrings[4117] ?? DecodeString(4117, 87111, 0);
        }

        public static string VQ() {
            return CachedStrings[4118] ?? DecodeString(4118, 87111, 0);
        }

        public static string VR() {
            return CachedStrings[4119] ?? DecodeString(4119, 87111, 0);
        }

        public static string VS() {
            return CachedStrings[4120] ?? DecodeString(4120, 87111, 0);
        }

        public static string VT() {
            return CachedStrings[4121] ?? DecodeString(4121, 87111, 0);
        }

        public static string VU() {
            return CachedStrings[4122] ?? DecodeString(4122, 87111, 0);
        }

        public static string VV() {
            return CachedStrings[4123] ?? DecodeString(4123, 87111, 0);
        }

        public static string VW() {
            return CachedStrings[4124] ?? DecodeString(4124, 87111, 0);
        }

        public static string VX() {
            return CachedStrings[4125] ?? DecodeString(4125, 87111, 0);
        }

        public static string VY() {
            return CachedStrings[4126] ?? DecodeString(4126, 87111, 0);
        }

        public static string VZ() {
            return CachedStrings[4127] ?? DecodeString(4127, 87111, 0);
        }

        public static string Visual3DModelAssetType() {
            return CachedStrings[4128] ?? DecodeString(4128, 87111, 0);
        }

        public static string Vn() {
            return CachedStrings[4129] ?? DecodeString(4129, 87111, 0);
        }

        public static string Vo() {
            return CachedStrings[4130] ?? DecodeString(4130, 87111, 0);
        }

        public static string Vp() {
            return CachedStrings[4131] ?? DecodeString(4131, 87111, 0);
        }

        public static string Vq() {
            return CachedStrings[4132] ?? DecodeString(4132, 87111, 0);
        }

        public static string Vr() {
            return CachedStrings[4133] ?? DecodeString(4133, 87111, 0);
        }

        public static string Vs() {
            return CachedStrings[4134] ?? DecodeString(4134, 87111, 0);
        }

        public static string Vt() {
            return CachedStrings[4135] ?? DecodeString(4135, 87111, 0);
        }

        public static string Vu() {
            return CachedStrings[4136] ?? DecodeString(4136, 87111, 0);
        }

        public static string Vv() {
            return CachedStrings[4137] ?? DecodeString(4137, 87111, 0);
        }

        public static string Vw() {
            return CachedStrings[4138] ?? DecodeString(4138, 87111, 0);
        }

        public static string Vx() {
            return CachedStrings[4139] ?? DecodeString(4139, 87111, 0);
        }

        public static string Vy() {
            return CachedStrings[4140] ?? DecodeString(4140, 87111, 0);
        }

        public static string Vz() {
            return CachedStrings[4141] ?? DecodeString(4141, 87111, 0);
        }

        public static string W() {
            return CachedStrings[4142] ?? DecodeString(4142, 87111, 0);
        }

        public static string WA() {
            return CachedStrings[4143] ?? DecodeString(4143, 87111, 0);
        }

        public static string WB() {
            return CachedStrings[4144] ?? DecodeString(4144, 87111, 0);
        }

        public static string WC() {
            return CachedStrings[4145] ?? DecodeString(4145, 87111, 0);
        }

        public static string WD() {
            return CachedStrings[4146] ?? DecodeString(4146, 87111, 0);
        }

        public static string WE() {
            return CachedStrings[4147] ?? DecodeString(4147, 87111, 0);
        }

        public static string WF() {
            return CachedStrings[4148] ?? DecodeString(4148, 87111, 0);
        }

        public static string WG() {
            return CachedStrings[4149] ?? DecodeString(4149, 87111, 0);
        }

        public static string WH() {
            return CachedStrings[4150] ?? DecodeString(4150, 87111, 0);
        }

        public static string WI() {
            return CachedStrings[4151] ?? DecodeString(4151, 87111, 0);
        }

        public static string WJ() {
            return CachedStrings[4152] ?? DecodeString(4152, 87111, 0);
        }

        public static string WO() {
            return CachedStrings[4153] ?? DecodeString(4153, 87111, 0);
        }

        public static string WP() {
            return CachedStrings[4154] ?? DecodeString(4154, 87111, 0);
        }

        public static string WQ() {
            return CachedStrings[4155] ?? DecodeString(4155, 87111, 0);
        }

        public static string WR() {
            return CachedStrings[4156] ?? DecodeString(4156, 87111, 0);
        }

        public static string WS() {
            return CachedStrings[4157] ?? DecodeString(4157, 87111, 0);
        }

        public static string WT() {
            return CachedStrings[4158] ?? DecodeString(4158, 87111, 0);
        }

        public static string WU() {
            return CachedStrings[4159] ?? DecodeString(4159, 87111, 0);
        }

        public static string WV() {
            return CachedStrings[4160] ?? DecodeString(4160, 87111, 0);
        }

        public static string WW() {
            return CachedStrings[4161] ?? DecodeString(4161, 87111, 0);
        }

        public static string WX() {
            return CachedStrings[4162] ?? DecodeString(4162, 87111, 0);
        }

        public static string WY() {
            return CachedStrings[4163] ?? DecodeString(4163, 87111, 0);
        }

        public static string Wa() {
            return CachedStrings[4164] ?? DecodeString(4164, 87111, 0);
        }

        public static string WarningMessageForegroundDepthCaptureLooksInvalid() {
            return CachedStrings[4165] ?? DecodeString(4165, 87111, 0);
        }

        public static string Wb() {
            return CachedStrings[4166] ?? DecodeString(4166, 87111, 0);
        }

        public static string Wc() {
            return CachedStrings[4167] ?? DecodeString(4167, 87111, 0);
        }

        public static string Wd() {
            return CachedStrings[4168] ?? DecodeString(4168, 87111, 0);
        }

        public static string We() {
            return CachedStrings[4169] ?? DecodeString(4169, 87111, 0);
        }

        public static string Wf() {
            return CachedStrings[4170] ?? DecodeString(4170, 87111, 0);
        }

        public static string Wg() {
            return CachedStrings[4171] ?? DecodeString(4171, 87111, 0);
        }

        public static string Wh() {
            return CachedStrings[4172] ?? DecodeString(4172, 87111, 0);
        }

        public static string Wi() {
            return CachedStrings[4173] ?? DecodeString(4173, 87111, 0);
        }

        public static string WildcardPrefix() {
            return CachedStrings[4174] ?? DecodeString(4174, 87111, 0);
        }

        public static string WindowsNewLine() {
            return CachedStrings[4175] ?? DecodeString(4175, 87111, 0);
        }

        public static string WithProposedId() {
            return CachedStrings[4176] ?? DecodeString(4176, 87111, 0);
        }

        public static string Wj() {
            return CachedStrings[4177] ?? DecodeString(4177, 87111, 0);
        }

        public static string Wn() {
            return CachedStrings[4178] ?? DecodeString(4178, 87111, 0);
        }

        public static string Wo() {
            return CachedStrings[4179] ?? DecodeString(4179, 87111, 0);
        }

        public static string WordSeparator() {
            return CachedStrings[4180] ?? DecodeString(4180, 87111, 0);
        }

        public static string WorkStatusLabelName() {
            return CachedStrings[4181] ?? DecodeString(4181, 87111, 0);
        }

        public static string WorkingStatusFormat() {
            return CachedStrings[4182] ?? DecodeString(4182, 87111, 0);
        }

        public static string Wp() {
            return CachedStrings[4183] ?? DecodeString(4183, 87111, 0);
        }

        public static string Wq() {
            return CachedStrings[4184] ?? DecodeString(4184, 87111, 0);
        }

        public static string Wr() {
            return CachedStrings[4185] ?? DecodeString(4185, 87111, 0);
        }

        public static string WriteToAnimatorControllerUndoLabel() {
            return CachedStrings[4186] ?? DecodeString(4186, 87111, 0);
        }

        public static string Ws() {
            return CachedStrings[4187] ?? DecodeString(4187, 87111, 0);
        }

        public static string Wt() {
            return CachedStrings[4188] ?? DecodeString(4188, 87111, 0);
        }

        public static string Wu() {
            return CachedStrings[4189] ?? DecodeString(4189, 87111, 0);
        }

        public static string Wv() {
            return CachedStrings[4190] ?? DecodeString(4190, 87111, 0);
        }

        public static string Ww() {
            return CachedStrings[4191] ?? DecodeString(4191, 87111, 0);
        }

        public static string Wx() {
            return CachedStrings[4192] ?? DecodeString(4192, 87111, 0);
        }

        public static string Wz() {
            return CachedStrings[4193] ?? DecodeString(4193, 87111, 0);
        }

        public static string X() {
            return CachedStrings[4194] ?? DecodeString(4194, 87111, 0);
        }

        public static string XC() {
            return CachedStrings[4195] ?? DecodeString(4195, 87111, 0);
        }

        public static string XD() {
            return CachedStrings[4196] ?? DecodeString(4196, 87111, 0);
        }

        public static string XJ() {
            return CachedStrings[4197] ?? DecodeString(4197, 87111, 0);
        }

        public static string XK() {
            return CachedStrings[4198] ?? DecodeString(4198, 87111, 0);
        }

        public static string XL() {
            return CachedStrings[4199] ?? DecodeString(4199, 87111, 0);
        }

        public static string XP() {
            return CachedStrings[4200] ?? DecodeString(4200, 87111, 0);
        }

        public static string XQ() {
            return CachedStrings[4201] ?? DecodeString(4201, 87111, 0);
        }

        public static string Xb() {
            return CachedStrings[4202] ?? DecodeString(4202, 87111, 0);
        }

        public static string Xc() {
            return CachedStrings[4203] ?? DecodeString(4203, 87111, 0);
        }

        public static string Xi() {
            return CachedStrings[4204] ?? DecodeString(4204, 87111, 0);
        }

        public static string Xj() {
            return CachedStrings[4205] ?? DecodeString(4205, 87111, 0);
        }

        public static string Xk() {
            return CachedStrings[4206] ?? DecodeString(4206, 87111, 0);
        }

        public static string Xm() {
            return CachedStrings[4207] ?? DecodeString(4207, 87111, 0);
        }

        public static string Xp() {
            return CachedStrings[4208] ?? DecodeString(4208, 87111, 0);
        }

        public static string Y() {
            return CachedStrings[4209] ?? DecodeString(4209, 87111, 0);
        }

        public static string YB() {
            return CachedStrings[4210] ?? DecodeString(4210, 87111, 0);
        }

        public static string YC() {
            return CachedStrings[4211] ?? DecodeString(4211, 87111, 0);
        }

        public static string YD() {
            return CachedStrings[4212] ?? DecodeString(4212, 87111, 0);
        }

        public static string YE() {
            return CachedStrings[4213] ?? DecodeString(4213, 87111, 0);
        }

        public static string YF() {
            return CachedStrings[4214] ?? DecodeString(4214, 87111, 0);
        }

        public static string YG() {
            return CachedStrings[4215] ?? DecodeString(4215, 87111, 0);
        }

        public static string YH() {
            return CachedStrings[4216] ?? DecodeString(4216, 87111, 0);
        }

        public static string YI() {
            return CachedStrings[4217] ?? DecodeString(4217, 87111, 0);
        }

        public static string YJ() {
            return CachedStrings[4218] ?? DecodeString(4218, 87111, 0);
        }

        public static string YK() {
            return CachedStrings[4219] ?? DecodeString(4219, 87111, 0);
        }

        public static string YL() {
            return CachedStrings[4220] ?? DecodeString(4220, 87111, 0);
        }

        public static string YM() {
            return CachedStrings[4221] ?? DecodeString(4221, 87111, 0);
        }

        public static string YN() {
            return CachedStrings[4222] ?? DecodeString(4222, 87111, 0);
        }

        public static string YO() {
            return CachedStrings[4223] ?? DecodeString(4223, 87111, 0);
        }

        public static string YP() {
            return CachedStrings[4224] ?? DecodeString(4224, 87111, 0);
        }

        public static string YQ() {
            return CachedStrings[4225] ?? DecodeString(4225, 87111, 0);
        }

        public static string YR() {
            return CachedStrings[4226] ?? DecodeString(4226, 87111, 0);
        }

        public static string YS() {
            return CachedStrings[4227] ?? DecodeString(4227, 87111, 0);
        }

        public static string YT() {
            return CachedStrings[4228] ?? DecodeString(4228, 87111, 0);
        }

        public static string YU() {
            return CachedStrings[4229] ?? DecodeString(4229, 87111, 0);
        }

        public static string YV() {
            return CachedStrings[4230] ?? DecodeString(4230, 87111, 0);
        }

        public static string YW() {
            return CachedStrings[4231] ?? DecodeString(4231, 87111, 0);
        }

        public static string YX() {
            return CachedStrings[4232] ?? DecodeString(4232, 87111, 0);
        }

        public static string Yb() {
            return CachedStrings[4233] ?? DecodeString(4233, 87111, 0);
        }

        public static string Yc() {
            return CachedStrings[4234] ?? DecodeString(4234, 87111, 0);
        }

        public static string Yd() {
            return CachedStrings[4235] ?? DecodeString(4235, 87111, 0);
        }

        public static string Ye() {
            return CachedStrings[4236] ?? DecodeString(4236, 87111, 0);
        }

        public static string Yf() {
            return CachedStrings[4237] ?? DecodeString(4237, 87111, 0);
        }

        public static string Yg() {
            return CachedStrings[4238] ?? DecodeString(4238, 87111, 0);
        }

        public static string Yh() {
            return CachedStrings[4239] ?? DecodeString(4239, 87111, 0);
        }

        public static string Yi() {
            return CachedStrings[4240] ?? DecodeString(4240, 87111, 0);
        }

        public static string Yj() {
            return CachedStrings[4241] ?? DecodeString(4241, 87111, 0);
        }

        public static string Yk() {
            return CachedStrings[4242] ?? DecodeString(4242, 87111, 0);
        }

        public static string Yl() {
            return CachedStrings[4243] ?? DecodeString(4243, 87111, 0);
        }

        public static string Ym() {
            return CachedStrings[4244] ?? DecodeString(4244, 87111, 0);
        }

        public static string Yn() {
            return CachedStrings[4245] ?? DecodeString(4245, 87111, 0);
        }

        public static string Yo() {
            return CachedStrings[4246] ?? DecodeString(4246, 87111, 0);
        }

        public static string Yp() {
            return CachedStrings[4247] ?? DecodeString(4247, 87111, 0);
        }

        public static string Yq() {
            return CachedStrings[4248] ?? DecodeString(4248, 87111, 0);
        }

        public static string Yr() {
            return CachedStrings[4249] ?? DecodeString(4249, 87111, 0);
        }

        public static string Ys() {
            return CachedStrings[4250] ?? DecodeString(4250, 87111, 0);
        }

        public static string Yt() {
            return CachedStrings[4251] ?? DecodeString(4251, 87111, 0);
        }

        public static string Yu() {
            return CachedStrings[4252] ?? DecodeString(4252, 87111, 0);
        }

        public static string Yv() {
            return CachedStrings[4253] ?? DecodeString(4253, 87111, 0);
        }

        public static string Yw() {
            return CachedStrings[4254] ?? DecodeString(4254, 87111, 0);
        }

        public static string ZG() {
            return CachedStrings[4255] ?? DecodeString(4255, 87111, 0);
        }

        public static string Zf() {
            return CachedStrings[4256] ?? DecodeString(4256, 87111, 0);
        }

        public static string Zq() {
            return CachedStrings[4257] ?? DecodeString(4257, 87111, 0);
        }

        public static string Zx() {
            return CachedStrings[4258] ?? DecodeString(4258, 87111, 0);
        }

        public static string aAA() {
            return CachedStrings[4259] ?? DecodeString(4259, 87111, 0);
        }

        public static string aAC() {
            return CachedStrings[4260] ?? DecodeString(4260, 87111, 0);
        }

        public static string aAD() {
            return CachedStrings[4261] ?? DecodeString(4261, 87111, 0);
        }

        public static string aAE() {
            return CachedStrings[4262] ?? DecodeString(4262, 87111, 0);
        }

        public static string aAF() {
            return CachedStrings[4263] ?? DecodeString(4263, 87111, 0);
        }

        public static string aAG() {
            return CachedStrings[4264] ?? DecodeString(4264, 87111, 0);
        }

        public static string aAH() {
            return CachedStrings[4265] ?? DecodeString(4265, 87111, 0);
        }

        public static string aAI() {
            return CachedStrings[4266] ?? DecodeString(4266, 87111, 0);
        }

        public static string aAJ() {
            return CachedStrings[4267] ?? DecodeString(4267, 87111, 0);
        }

        public static string aAP() {
            return CachedStrings[4268] ?? DecodeString(4268, 87111, 0);
        }

        public static string aAQ() {
            return CachedStrings[4269] ?? DecodeString(4269, 87111, 0);
        }

        public static string aAU() {
            return CachedStrings[4270] ?? DecodeString(4270, 87111, 0);
        }

        public static string aAV() {
            return CachedStrings[4271] ?? DecodeString(4271, 87111, 0);
        }

        public static string aAW() {
            return CachedStrings[4272] ?? DecodeString(4272, 87111, 0);
        }

        public static string aAX() {
            return CachedStrings[4273] ?? DecodeString(4273, 87111, 0);
        }

        public static string aAY() {
            return CachedStrings[4274] ?? DecodeString(4274, 87111, 0);
        }

        public static string aAZ() {
            return CachedStrings[4275] ?? DecodeString(4275, 87111, 0);
        }

        public static string aAa() {
            return CachedStrings[4276] ?? DecodeString(4276, 87111, 0);
        }

        public static string aAb() {
            return CachedStrings[4277] ?? DecodeString(4277, 87111, 0);
        }

        public static string aAc() {
            return CachedStrings[4278] ?? DecodeString(4278, 87111, 0);
        }

        public static string aAd() {
            return CachedStrings[4279] ?? DecodeString(4279, 87111, 0);
        }

        public static string aAe() {
            return CachedStrings[4280] ?? DecodeString(4280, 87111, 0);
        }

        public static string aAf() {
            return CachedStrings[4281] ?? DecodeString(4281, 87111, 0);
        }

        public static string aAg() {
            return CachedStrings[4282] ?? DecodeString(4282, 87111, 0);
        }

        public static string aAh() {
            return CachedStrings[4283] ?? DecodeString(4283, 87111, 0);
        }

        public static string aAi() {
            return CachedStrings[4284] ?? DecodeString(4284, 87111, 0);
        }

        public static string aAj() {
            return CachedStrings[4285] ?? DecodeString(4285, 87111, 0);
        }

        public static string aAo() {
            return CachedStrings[4286] ?? DecodeString(4286, 87111, 0);
        }

        public static string aAp() {
            return CachedStrings[4287] ?? DecodeString(4287, 87111, 0);
        }

        public static string aAr() {
            return CachedStrings[4288] ?? DecodeString(4288, 87111, 0);
        }

        public static string aAs() {
            return CachedStrings[4289] ?? DecodeString(4289, 87111, 0);
        }

        public static string aAt() {
            return CachedStrings[4290] ?? DecodeString(4290, 87111, 0);
        }

        public static string aAu() {
            return CachedStrings[4291] ?? DecodeString(4291, 87111, 0);
        }

        public static string aAv() {
            return CachedStrings[4292] ?? DecodeString(4292, 87111, 0);
        }

        public static string aAw() {
            return CachedStrings[4293] ?? DecodeString(4293, 87111, 0);
        }

        public static string aAx() {
            return CachedStrings[4294] ?? DecodeString(4294, 87111, 0);
        }

        public static string aAy() {
            return CachedStrings[4295] ?? DecodeString(4295, 87111, 0);
        }

        public static string aAz() {
            return CachedStrings[4296] ?? DecodeString(4296, 87111, 0);
        }

        public static string aBF() {
            return CachedStrings[4297] ?? DecodeString(4297, 87111, 0);
        }

        public static string aBG() {
            return CachedStrings[4298] ?? DecodeString(4298, 87111, 0);
        }

        public static string aBH() {
            return CachedStrings[4299] ?? DecodeString(4299, 87111, 0);
        }

        public static string aBW() {
            return CachedStrings[4300] ?? DecodeString(4300, 87111, 0);
        }

        public static string aBX() {
            return CachedStrings[4301] ?? DecodeString(4301, 87111, 0);
        }

        public static string aBY() {
            return CachedStrings[4302] ?? DecodeString(4302, 87111, 0);
        }

        public static string aBZ() {
            return CachedStrings[4303] ?? DecodeString(4303, 87111, 0);
        }

        public static string aBe() {
            return CachedStrings[4304] ?? DecodeString(4304, 87111, 0);
        }

        public static string aBg() {
            return CachedStrings[4305] ?? DecodeString(4305, 87111, 0);
        }

        public static string aBh() {
            return CachedStrings[4306] ?? DecodeString(4306, 87111, 0);
        }

        public static string aBv() {
            return CachedStrings[4307] ?? DecodeString(4307, 87111, 0);
        }

        public static string aBw() {
            return CachedStrings[4308] ?? DecodeString(4308, 87111, 0);
        }

        public static string aBx() {
            return CachedStrings[4309] ?? DecodeString(4309, 87111, 0);
        }

        public static string aBy() {
            return CachedStrings[4310] ?? DecodeString(4310, 87111, 0);
        }

        public static string aBz() {
            return CachedStrings[4311] ?? DecodeString(4311, 87111, 0);
        }

        public static string aCR() {
            return CachedStrings[4312] ?? DecodeString(4312, 87111, 0);
        }

        public static string aCS() {
            return CachedStrings[4313] ?? DecodeString(4313, 87111, 0);
        }

        public static string aCT() {
            return CachedStrings[4314] ?? DecodeString(4314, 87111, 0);
        }

        public static string aCU() {
            return CachedStrings[4315] ?? DecodeString(4315, 87111, 0);
        }

        public static string aCW() {
            return CachedStrings[4316] ?? DecodeString(4316, 87111, 0);
        }

        public static string aCX() {
            return CachedStrings[4317] ?? DecodeString(4317, 87111, 0);
        }

        public static string aCY() {
            return CachedStrings[4318] ?? DecodeString(4318, 87111, 0);
        }

        public static string aCZ() {
            return CachedStrings[4319] ?? DecodeString(4319, 87111, 0);
        }

        public static string aCr() {
            return CachedStrings[4320] ?? DecodeString(4320, 87111, 0);
        }

        public static string aCt() {
            return CachedStrings[4321] ?? DecodeString(4321, 87111, 0);
        }

        public static string aCu() {
            return CachedStrings[4322] ?? DecodeString(4322, 87111, 0);
        }

        public static string aCv() {
            return CachedStrings[4323] ?? DecodeString(4323, 87111, 0);
        }

        public static string aCw() {
            return CachedStrings[4324] ?? DecodeString(4324, 87111, 0);
        }

        public static string aCx() {
            return CachedStrings[4325] ?? DecodeString(4325, 87111, 0);
        }

        public static string aCy() {
            return CachedStrings[4326] ?? DecodeString(4326, 87111, 0);
        }

        public static string aCz() {
            return CachedStrings[4327] ?? DecodeString(4327, 87111, 0);
        }

        public static string aDA() {
            return CachedStrings[4328] ?? DecodeString(4328, 87111, 0);
        }

        public static string aDB() {
            return CachedStrings[4329] ?? DecodeString(4329, 87111, 0);
        }

        public static string aDC() {
            return CachedStrings[4330] ?? DecodeString(4330, 87111, 0);
        }

        public static string aDD() {
            return CachedStrings[4331] ?? DecodeString(4331, 87111, 0);
        }

        public static string aDE() {
            return CachedStrings[4332] ?? DecodeString(4332, 87111, 0);
        }

        public static string aDF() {
            return CachedStrings[4333] ?? DecodeString(4333, 87111, 0);
        }

        public static string aDG() {
            return CachedStrings[4334] ?? DecodeString(4334, 87111, 0);
        }

        public static string aDH() {
            return CachedStrings[4335] ?? DecodeString(4335, 87111, 0);
        }

        public static string aDI() {
            return CachedStrings[4336] ?? DecodeString(4336, 87111, 0);
        }

        public static string aDJ() {
            return CachedStrings[4337] ?? DecodeString(4337, 87111, 0);
        }

        public static string aDK() {
            return CachedStrings[4338] ?? DecodeString(4338, 87111, 0);
        }

        public static string aDL() {
            return CachedStrings[4339] ?? DecodeString(4339, 87111, 0);
        }

        public static string aDM() {
            return CachedStrings[4340] ?? DecodeString(4340, 87111, 0);
        }

        public static string aDN() {
            return CachedStrings[4341] ?? DecodeString(4341, 87111, 0);
        }

        public static string aDO() {
            return CachedStrings[4342] ?? DecodeString(4342, 87111, 0);
        }

        public static string aDP() {
            return CachedStrings[4343] ?? DecodeString(4343, 87111, 0);
        }

        public static string aDQ() {
            return CachedStrings[4344] ?? DecodeString(4344, 87111, 0);
        }

        public static string aDR() {
            return CachedStrings[4345] ?? DecodeString(4345, 87111, 0);
        }

        public static string aDa() {
            return CachedStrings[4346] ?? DecodeString(4346, 87111, 0);
        }

        public static string aDb() {
            return CachedStrings[4347] ?? DecodeString(4347, 87111, 0);
        }

        public static string aDc() {
            return CachedStrings[4348] ?? DecodeString(4348, 87111, 0);
        }

        public static string aDd() {
            return CachedStrings[4349] ?? DecodeString(4349, 87111, 0);
        }

        public static string aDe() {
            return CachedStrings[4350] ?? DecodeString(4350, 87111, 0);
        }

        public static string aDf() {
            return CachedStrings[4351] ?? DecodeString(4351, 87111, 0);
        }

        public static string aDg() {
            return CachedStrings[4352] ?? DecodeString(4352, 87111, 0);
        }

        public static string aDh() {
            return CachedStrings[4353] ?? DecodeString(4353, 87111, 0);
        }

        public static string aDi() {
            return CachedStrings[4354] ?? DecodeString(4354, 87111, 0);
        }

        public static string aDj() {
            return CachedStrings[4355] ?? DecodeString(4355, 87111, 0);
        }

        public static string aDk() {
            return CachedStrings[4356] ?? DecodeString(4356, 87111, 0);
        }

        public static string aDl() {
            return CachedStrings[4357] ?? DecodeString(4357, 87111, 0);
        }

        public static string aDm() {
            return CachedStrings[4358] ?? DecodeString(4358, 87111, 0);
        }

        public static string aDn() {
            return CachedStrings[4359] ?? DecodeString(4359, 87111, 0);
        }

        public static string aDo() {
            return CachedStrings[4360] ?? DecodeString(4360, 87111, 0);
        }

        public static string aDp() {
            return CachedStrings[4361] ?? DecodeString(4361, 87111, 0);
        }

        public static string aDq() {
            return CachedStrings[4362] ?? DecodeString(4362, 87111, 0);
        }

        public static string aI() {
            return CachedStrings[4363] ?? DecodeString(4363, 87111, 0);
        }

        public static string aaA() {
            return CachedStrings[4364] ?? DecodeString(4364, 87111, 0);
        }

        public static string aaB() {
            return CachedStrings[4365] ?? DecodeString(4365, 87111, 0);
        }

        public static string aaM() {
            return CachedStrings[4366] ?? DecodeString(4366, 87111, 0);
        }

        public static string aaa() {
            return CachedStrings[4367] ?? DecodeString(4367, 87111, 0);
        }

        public static string aal() {
            return CachedStrings[4368] ?? DecodeString(4368, 87111, 0);
        }

        public static string aas() {
            return CachedStrings[4369] ?? DecodeString(4369, 87111, 0);
        }

        public static string abA() {
            return CachedStrings[4370] ?? DecodeString(4370, 87111, 0);
        }

        public static string abB() {
            return CachedStrings[4371] ?? DecodeString(4371, 87111, 0);
        }

        public static string abC() {
            return CachedStrings[4372] ?? DecodeString(4372, 87111, 0);
        }

        public static string abD() {
            return CachedStrings[4373] ?? DecodeString(4373, 87111, 0);
        }

        public static string abE() {
            return CachedStrings[4374] ?? DecodeString(4374, 87111, 0);
        }

        public static string abF() {
            return CachedStrings[4375] ?? DecodeString(4375, 87111, 0);
        }

        public static string abG() {
            return CachedStrings[4376] ?? DecodeString(4376, 87111, 0);
        }

        public static string abH() {
            return CachedStrings[4377] ?? DecodeString(4377, 87111, 0);
        }

        public static string abI() {
            return CachedStrings[4378] ?? DecodeString(4378, 87111, 0);
        }

        public static string aba() {
            return CachedStrings[4379] ?? DecodeString(4379, 87111, 0);
        }

        public static string abb() {
            return CachedStrings[4380] ?? DecodeString(4380, 87111, 0);
        }

        public static string abc() {
            return CachedStrings[4381] ?? DecodeString(4381, 87111, 0);
        }

        public static string abd() {
            return CachedStrings[4382] ?? DecodeString(4382, 87111, 0);
        }

        public static string abe() {
            return CachedStrings[4383] ?? DecodeString(4383, 87111, 0);
        }

        public static string abf() {
            return CachedStrings[4384] ?? DecodeString(4384, 87111, 0);
        }

        public static string abg() {
            return CachedStrings[4385] ?? DecodeString(4385, 87111, 0);
        }

        public static string abh() {
            return CachedStrings[4386] ?? DecodeString(4386, 87111, 0);
        }

        public static string ac() {
            return CachedStrings[4387] ?? DecodeString(4387, 87111, 0);
        }

        public static string acA() {
            return CachedStrings[4388] ?? DecodeString(4388, 87111, 0);
        }

        public static string acB() {
            return CachedStrings[4389] ?? DecodeString(4389, 87111, 0);
        }

        public static string acC() {
            return CachedStrings[4390] ?? DecodeString(4390, 87111, 0);
        }

        public static string acE() {
            return CachedStrings[4391] ?? DecodeString(4391, 87111, 0);
        }

        public static string acF() {
            return CachedStrings[4392] ?? DecodeString(4392, 87111, 0);
        }

        public static string acG() {
            return CachedStrings[4393] ?? DecodeString(4393, 87111, 0);
        }

        public static string acJ() {
            return CachedStrings[4394] ?? DecodeString(4394, 87111, 0);
        }

        public static string acK() {
            return CachedStrings[4395] ?? DecodeString(4395, 87111, 0);
        }

        public static string acW() {
            return CachedStrings[4396] ?? DecodeString(4396, 87111, 0);
        }

        public static string acX() {
            return CachedStrings[4397] ?? DecodeString(4397, 87111, 0);
        }

        public static string acY() {
            return CachedStrings[4398] ?? DecodeString(4398, 87111, 0);
        }

        public static string aca() {
            return CachedStrings[4399] ?? DecodeString(4399, 87111, 0);
        }

        public static string acb() {
            return CachedStrings[4400] ?? DecodeString(4400, 87111, 0);
        }

        public static string acc() {
            return CachedStrings[4401] ?? DecodeString(4401, 87111, 0);
        }

        public static string ace() {
            return CachedStrings[4402] ?? DecodeString(4402, 87111, 0);
        }

        public static string acf() {
            return CachedStrings[4403] ?? DecodeString(4403, 87111, 0);
        }

        public static string acj() {
            return CachedStrings[4404] ?? DecodeString(4404, 87111, 0);
        }

        public static string activeStateFileMarker() {
            return CachedStrings[4405] ?? DecodeString(4405, 87111, 0);
        }

        public static string acv() {
            return CachedStrings[4406] ?? DecodeString(4406, 87111, 0);
        }

        public static string acw() {
            return CachedStrings[4407] ?? DecodeString(4407, 87111, 0);
        }

        public static string acx() {
            return CachedStrings[4408] ?? DecodeString(4408, 87111, 0);
        }

        public static string acy() {
            return CachedStrings[4409] ?? DecodeString(4409, 87111, 0);
        }

        public static string bC() {
            return CachedStrings[4410] ?? DecodeString(4410, 87111, 0);
        }

        public static string bH() {
            return CachedStrings[4411] ?? DecodeString(4411, 87111, 0);
        }

        public static string bJ() {
            return CachedStrings[4412] ?? DecodeString(4412, 87111, 0);
        }

        public static string bS() {
            return CachedStrings[4413] ?? DecodeString(4413, 87111, 0);
        }

        public static string bX() {
            return CachedStrings[4414] ?? DecodeString(4414, 87111, 0);
        }

        public static string bY() {
            return CachedStrings[4415] ?? DecodeString(4415, 87111, 0);
        }

        public static string bZ() {
            return CachedStrings[4416] ?? DecodeString(4416, 87111, 0);
        }

        public static string bd() {
            return CachedStrings[4417] ?? DecodeString(4417, 87111, 0);
        }

        public static string bw() {
            return CachedStrings[4418] ?? DecodeString(4418, 87111, 0);
        }

        public static string bx() {
            return CachedStrings[4419] ?? DecodeString(4419, 87111, 0);
        }

        public static string by() {
            return CachedStrings[4420] ?? DecodeString(4420, 87111, 0);
        }

        public static string bz() {
            return CachedStrings[4421] ?? DecodeString(4421, 87111, 0);
        }

        public static string cG() {
            return CachedStrings[4422] ?? DecodeString(4422, 87111, 0);
        }

        public static string cH() {
            return CachedStrings[4423] ?? DecodeString(4423, 87111, 0);
        }

        public static string cM() {
            return CachedStrings[4424] ?? DecodeString(4424, 87111, 0);
        }

        public static string ca() {
            return CachedStrings[4425] ?? DecodeString(4425, 87111, 0);
        }

        public static string cd() {
            return CachedStrings[4426] ?? DecodeString(4426, 87111, 0);
        }

        public static string ce() {
            return CachedStrings[4427] ?? DecodeString(4427, 87111, 0);
        }

        public static string cf() {
            return CachedStrings[4428] ?? DecodeString(4428, 87111, 0);
        }

        public static string cg() {
            return CachedStrings[4429] ?? DecodeString(4429, 87111, 0);
        }

        public static string ch() {
            return CachedStrings[4430] ?? DecodeString(4430, 87111, 0);
        }

        public static string ck() {
            return CachedStrings[4431] ?? DecodeString(4431, 87111, 0);
        }

        public static string cl() {
            return CachedStrings[4432] ?? DecodeString(4432, 87111, 0);
        }

        public static string cloneHierarchySuffix() {
            return CachedStrings[4433] ?? DecodeString(4433, 87111, 0);
        }

        public static string cloneNamePrefix() {
            return CachedStrings[4434] ?? DecodeString(4434, 87111, 0);
        }

        public static string cv() {
            return CachedStrings[4435] ?? DecodeString(4435, 87111, 0);
        }

        public static string dA() {
            return CachedStrings[4436] ?? DecodeString(4436, 87111, 0);
        }

        public static string dB() {
            return CachedStrings[4437] ?? DecodeString(4437, 87111, 0);
        }

        public static string dC() {
            return CachedStrings[4438] ?? DecodeString(4438, 87111, 0);
        }

        public static string dD() {
            return CachedStrings[4439] ?? DecodeString(4439, 87111, 0);
        }

        public static string dE() {
            return CachedStrings[4440] ?? DecodeString(4440, 87111, 0);
        }

        public static string dF() {
            return CachedStrings[4441] ?? DecodeString(4441, 87111, 0);
        }

        public static string dG() {
            return CachedStrings[4442] ?? DecodeString(4442, 87111, 0);
        }

        public static string dH() {
            return CachedStrings[4443] ?? DecodeString(4443, 87111, 0);
        }

        public static string dI() {
            return CachedStrings[4444] ?? DecodeString(4444, 87111, 0);
        }

        public static string dJ() {
            return CachedStrings[4445] ?? DecodeString(4445, 87111, 0);
        }

        public static string dK() {
            return CachedStrings[4446] ?? DecodeString(4446, 87111, 0);
        }

        public static string dL() {
            return CachedStrings[4447] ?? DecodeString(4447, 87111, 0);
        }

        public static string dM() {
            return CachedStrings[4448] ?? DecodeString(4448, 87111, 0);
        }

        public static string dN() {
            return CachedStrings[4449] ?? DecodeString(4449, 87111, 0);
        }

        public static string dO() {
            return CachedStrings[4450] ?? DecodeString(4450, 87111, 0);
        }

        public static string dP() {
            return CachedStrings[4451] ?? DecodeString(4451, 87111, 0);
        }

        public static string dQ() {
            return CachedStrings[4452] ?? DecodeString(4452, 87111, 0);
        }

        public static string dR() {
            return CachedStrings[4453] ?? DecodeString(4453, 87111, 0);
        }

        public static string dS() {
            return CachedStrings[4454] ?? DecodeString(4454, 87111, 0);
        }

        public static string dT() {
            return CachedStrings[4455] ?? DecodeString(4455, 87111, 0);
        }

        public static string dU() {
            return CachedStrings[4456] ?? DecodeString(4456, 87111, 0);
        }

        public static string dV() {
            return CachedStrings[4457] ?? DecodeString(4457, 87111, 0);
        }

        public static string dW() {
            return CachedStrings[4458] ?? DecodeString(4458, 87111, 0);
        }

        public static string dX() {
            return CachedStrings[4459] ?? DecodeString(4459, 87111, 0);
        }

        public static string dY() {
            return CachedStrings[4460] ?? DecodeString(4460, 87111, 0);
        }

        public static string dZ() {
            return CachedStrings[4461] ?? DecodeString(4461, 87111, 0);
        }

        public static string da() {
            return CachedStrings[4462] ?? DecodeString(4462, 87111, 0);
        }

        public static string db() {
            return CachedStrings[4463] ?? DecodeString(4463, 87111, 0);
        }

        public static string dc() {
            return CachedStrings[4464] ?? DecodeString(4464, 87111, 0);
        }

        public static string dd() {
            return CachedStrings[4465] ?? DecodeString(4465, 87111, 0);
        }

        public static string de() {
            return CachedStrings[4466] ?? DecodeString(4466, 87111, 0);
        }

        public static string df() {
            return CachedStrings[4467] ?? DecodeString(4467, 87111, 0);
        }

        public static string dg() {
            return CachedStrings[4468] ?? DecodeString(4468, 87111, 0);
        }

        public static string dh() {
            return CachedStrings[4469] ?? DecodeString(4469, 87111, 0);
        }

        public static string di() {
            return CachedStrings[4470] ?? DecodeString(4470, 87111, 0);
        }

        public static string dj() {
            return CachedStrings[4471] ?? DecodeString(4471, 87111, 0);
        }

        public static string dk() {
            return CachedStrings[4472] ?? DecodeString(4472, 87111, 0);
        }

        public static string dl() {
            return CachedStrings[4473] ?? DecodeString(4473, 87111, 0);
        }

        public static string dm() {
            return CachedStrings[4474] ?? DecodeString(4474, 87111, 0);
        }

        public static string dn() {
            return CachedStrings[4475] ?? DecodeString(4475, 87111, 0);
        }

        public static string dp() {
            return CachedStrings[4476] ?? DecodeString(4476, 87111, 0);
        }

        public static string dq() {
            return CachedStrings[4477] ?? DecodeString(4477, 87111, 0);
        }

        public static string dr() {
            return CachedStrings[4478] ?? DecodeString(4478, 87111, 0);
        }

        public static string ds() {
            return CachedStrings[4479] ?? DecodeString(4479, 87111, 0);
        }

        public static string dt() {
            return CachedStrings[4480] ?? DecodeString(4480, 87111, 0);
        }

        public static string du() {
            return CachedStrings[4481] ?? DecodeString(4481, 87111, 0);
        }

        public static string dv() {
            return CachedStrings[4482] ?? DecodeString(4482, 87111, 0);
        }

        public static string dw() {
            return CachedStrings[4483] ?? DecodeString(4483, 87111, 0);
        }

        public static string dx() {
            return CachedStrings[4484] ?? DecodeString(4484, 87111, 0);
        }

        public static string dy() {
            return CachedStrings[4485] ?? DecodeString(4485, 87111, 0);
        }

        public static string dz() {
            return CachedStrings[4486] ?? DecodeString(4486, 87111, 0);
        }

        public static string eA() {
            return CachedStrings[4487] ?? DecodeString(4487, 87111, 0);
        }

        public static string eB() {
            return CachedStrings[4488] ?? DecodeString(4488, 87111, 0);
        }

        public static string eC() {
            return CachedStrings[4489] ?? DecodeString(4489, 87111, 0);
        }

        public static string eD() {
            return CachedStrings[4490] ?? DecodeString(4490, 87111, 0);
        }

        public static string eE() {
            return CachedStrings[4491] ?? DecodeString(4491, 87111, 0);
        }

        public static string eF() {
            return CachedStrings[4492] ?? DecodeString(4492, 87111, 0);
        }

        public static string eG() {
            return CachedStrings[4493] ?? DecodeString(4493, 87111, 0);
        }

        public static string eH() {
            return CachedStrings[4494] ?? DecodeString(4494, 87111, 0);
        }

        public static string eI() {
            return CachedStrings[4495] ?? DecodeString(4495, 87111, 0);
        }

        public static string eJ() {
            return CachedStrings[4496] ?? DecodeString(4496, 87111, 0);
        }

        public static string eK() {
            return CachedStrings[4497] ?? DecodeString(4497, 87111, 0);
        }

        public static string eL() {
            return CachedStrings[4498] ?? DecodeString(4498, 87111, 0);
        }

        public static string eM() {
            return CachedStrings[4499] ?? DecodeString(4499, 87111, 0);
        }

        public static string eN() {
            return CachedStrings[4500] ?? DecodeString(4500, 87111, 0);
        }

        public static string eO() {
            return CachedStrings[4501] ?? DecodeString(4501, 87111, 0);
        }

        public static string eP() {
            return CachedStrings[4502] ?? DecodeString(4502, 87111, 0);
        }

        public static string eQ() {
            return CachedStrings[4503] ?? DecodeString(4503, 87111, 0);
        }

        public static string eR() {
            return CachedStrings[4504] ?? DecodeString(4504, 87111, 0);
        }

        public static string eS() {
            return CachedStrings[4505] ?? DecodeString(4505, 87111, 0);
        }

        public static string eT() {
            return CachedStrings[4506] ?? DecodeString(4506, 87111, 0);
        }

        public static string eU() {
            return CachedStrings[4507] ?? DecodeString(4507, 87111, 0);
        }

        public static string eV() {
            return CachedStrings[4508] ?? DecodeString(4508, 87111, 0);
        }

        public static string eW() {
            return CachedStrings[4509] ?? DecodeString(4509, 87111, 0);
        }

        public static string eX() {
            return CachedStrings[4510] ?? DecodeString(4510, 87111, 0);
        }

        public static string eY() {
            return CachedStrings[4511] ?? DecodeString(4511, 87111, 0);
        }

        public static string eZ() {
            return CachedStrings[4512] ?? DecodeString(4512, 87111, 0);
        }

        public static string ea() {
            return CachedStrings[4513] ?? DecodeString(4513, 87111, 0);
        }

        public static string eb() {
            return CachedStrings[4514] ?? DecodeString(4514, 87111, 0);
        }

        public static string ec() {
            return CachedStrings[4515] ?? DecodeString(4515, 87111, 0);
        }

        public static string ed() {
            return CachedStrings[4516] ?? DecodeString(4516, 87111, 0);
        }

        public static string ee() {
            return CachedStrings[4517] ?? DecodeString(4517, 87111, 0);
        }

        public static string ef() {
            return CachedStrings[4518] ?? DecodeString(4518, 87111, 0);
        }

        public static string eg() {
            return CachedStrings[4519] ?? DecodeString(4519, 87111, 0);
        }

        public static string eh() {
            return CachedStrings[4520] ?? DecodeString(4520, 87111, 0);
        }

        public static string ei() {
            return CachedStrings[4521] ?? DecodeString(4521, 87111, 0);
        }

        public static string ej() {
            return CachedStrings[4522] ?? DecodeString(4522, 87111, 0);
        }

        public static string ek() {
            return CachedStrings[4523] ?? DecodeString(4523, 87111, 0);
        }

        public static string el() {
            return CachedStrings[4524] ?? DecodeString(4524, 87111, 0);
        }

        public static string em() {
            return CachedStrings[4525] ?? DecodeString(4525, 87111, 0);
        }

        public static string en() {
            return CachedStrings[4526] ?? DecodeString(4526, 87111, 0);
        }

        public static string eo() {
            return CachedStrings[4527] ?? DecodeString(4527, 87111, 0);
        }

        public static string ep() {
            return CachedStrings[4528] ?? DecodeString(4528, 87111, 0);
        }

        public static string eq() {
            return CachedStrings[4529] ?? DecodeString(4529, 87111, 0);
        }

        public static string er() {
            return CachedStrings[4530] ?? DecodeString(4530, 87111, 0);
        }

        public static string es() {
            return CachedStrings[4531] ?? DecodeString(4531, 87111, 0);
        }

        public static string et() {
            return CachedStrings[4532] ?? DecodeString(4532, 87111, 0);
        }

        public static string eu() {
            return CachedStrings[4533] ?? DecodeString(4533, 87111, 0);
        }

        public static string ev() {
            return CachedStrings[4534] ?? DecodeString(4534, 87111, 0);
        }

        public static string ew() {
            return CachedStrings[4535] ?? DecodeString(4535, 87111, 0);
        }

        public static string ex() {
            return CachedStrings[4536] ?? DecodeString(4536, 87111, 0);
        }

        public static string ey() {
            return CachedStrings[4537] ?? DecodeString(4537, 87111, 0);
        }

        public static string ez() {
            return CachedStrings[4538] ?? DecodeString(4538, 87111, 0);
        }

        public static string fA() {
            return CachedStrings[4539] ?? DecodeString(4539, 87111, 0);
        }

        public static string fB() {
            return CachedStrings[4540] ?? DecodeString(4540, 87111, 0);
        }

        public static string fC() {
            return CachedStrings[4541] ?? DecodeString(4541, 87111, 0);
        }

        public static string fD() {
            return CachedStrings[4542] ?? DecodeString(4542, 87111, 0);
        }

        public static string fE() {
            return CachedStrings[4543] ?? DecodeString(4543, 87111, 0);
        }

        public static string fF() {
            return CachedStrings[4544] ?? DecodeString(4544, 87111, 0);
        }

        public static string fG() {
            return CachedStrings[4545] ?? DecodeString(4545, 87111, 0);
        }

        public static string fH() {
            return CachedStrings[4546] ?? DecodeString(4546, 87111, 0);
        }

        public static string fI() {
            return CachedStrings[4547] ?? DecodeString(4547, 87111, 0);
        }

        public static string fJ() {
            return CachedStrings[4548] ?? DecodeString(4548, 87111, 0);
        }

        public static string fK() {
            return CachedStrings[4549] ?? DecodeString(4549, 87111, 0);
        }

        public static string fL() {
            return CachedStrings[4550] ?? DecodeString(4550, 87111, 0);
        }

        public static string fM() {
            return CachedStrings[4551] ?? DecodeString(4551, 87111, 0);
        }

        public static string fN() {
            return CachedStrings[4552] ?? DecodeString(4552, 87111, 0);
        }

        public static string fO() {
            return CachedStrings[4553] ?? DecodeString(4553, 87111, 0);
        }

        public static string fP() {
            return CachedStrings[4554] ?? DecodeString(4554, 87111, 0);
        }

        public static string fQ() {
            return CachedStrings[4555] ?? DecodeString(4555, 87111, 0);
        }

        public static string fR() {
            return CachedStrings[4556] ?? DecodeString(4556, 87111, 0);
        }

        public static string fa() {
            return CachedStrings[4557] ?? DecodeString(4557, 87111, 0);
        }

        public static string failureMarkerSuffix() {
            return CachedStrings[4558] ?? DecodeString(4558, 87111, 0);
        }

        public static string fb() {
            return CachedStrings[4559] ?? DecodeString(4559, 87111, 0);
        }

        public static string fc() {
            return CachedStrings[4560] ?? DecodeString(4560, 87111, 0);
        }

        public static string fd() {
            return CachedStrings[4561] ?? DecodeString(4561, 87111, 0);
        }

        public static string fe() {
            return CachedStrings[4562] ?? DecodeString(4562, 87111, 0);
        }

        public static string ff() {
            return CachedStrings[4563] ?? DecodeString(4563, 87111, 0);
        }

        public static string fg() {
            return CachedStrings[4564] ?? DecodeString(4564, 87111, 0);
        }

        public static string fh() {
            return CachedStrings[4565] ?? DecodeString(4565, 87111, 0);
        }

        public static string fi() {
            return CachedStrings[4566] ?? DecodeString(4566, 87111, 0);
        }

        public static string fj() {
            return CachedStrings[4567] ?? DecodeString(4567, 87111, 0);
        }

        public static string fk() {
            return CachedStrings[4568] ?? DecodeString(4568, 87111, 0);
        }

        public static string fl() {
            return CachedStrings[4569] ?? DecodeString(4569, 87111, 0);
        }

        public static string fm() {
            return CachedStrings[4570] ?? DecodeString(4570, 87111, 0);
        }

        public static string fn() {
            return CachedStrings[4571] ?? DecodeString(4571, 87111, 0);
        }

        public static string fo() {
            return CachedStrings[4572] ?? DecodeString(4572, 87111, 0);
        }

        public static string fp() {
            return CachedStrings[4573] ?? DecodeString(4573, 87111, 0);
        }

        public static string fq() {
            return CachedStrings[4574] ?? DecodeString(4574, 87111, 0);
        }

        public static string ft() {
            return CachedStrings[4575] ?? DecodeString(4575, 87111, 0);
        }

        public static string fw() {
            return CachedStrings[4576] ?? DecodeString(4576, 87111, 0);
        }

        public static string gE() {
            return CachedStrings[4577] ?? DecodeString(4577, 87111, 0);
        }

        public static string gF() {
            return CachedStrings[4578] ?? DecodeString(4578, 87111, 0);
        }

        public static string gI() {
            return CachedStrings[4579] ?? DecodeString(4579, 87111, 0);
        }

        public static string gW() {
            return CachedStrings[4580] ?? DecodeString(4580, 87111, 0);
        }

        public static string gX() {
            return CachedStrings[4581] ?? DecodeString(4581, 87111, 0);
        }

        public static string gY() {
            return CachedStrings[4582] ?? DecodeString(4582, 87111, 0);
        }

        public static string gZ() {
            return CachedStrings[4583] ?? DecodeString(4583, 87111, 0);
        }

        public static string gd() {
            return CachedStrings[4584] ?? DecodeString(4584, 87111, 0);
        }

        public static string ge() {
            return CachedStrings[4585] ?? DecodeString(4585, 87111, 0);
        }

        public static string gf() {
            return CachedStrings[4586] ?? DecodeString(4586, 87111, 0);
        }

        public static string gq() {
            return CachedStrings[4587] ?? DecodeString(4587, 87111, 0);
        }

        public static string gv() {
            return CachedStrings[4588] ?? DecodeString(4588, 87111, 0);
        }

        public static string gw() {
            return CachedStrings[4589] ?? DecodeString(4589, 87111, 0);
        }

        public static string gx() {
            return CachedStrings[4590] ?? DecodeString(4590, 87111, 0);
        }

        public static string gy() {
            return CachedStrings[4591] ?? DecodeString(4591, 87111, 0);
        }

        public static string gz() {
            return CachedStrings[4592] ?? DecodeString(4592, 87111, 0);
        }

        public static string hA() {
            return CachedStrings[4593] ?? DecodeString(4593, 87111, 0);
        }

        public static string hB() {
            return CachedStrings[4594] ?? DecodeString(4594, 87111, 0);
        }

        public static string hC() {
            return CachedStrings[4595] ?? DecodeString(4595, 87111, 0);
        }

        public static string hD() {
            return CachedStrings[4596] ?? DecodeString(4596, 87111, 0);
        }

        public static string hE() {
            return CachedStrings[4597] ?? DecodeString(4597, 87111, 0);
        }

        public static string hF() {
            return CachedStrings[4598] ?? DecodeString(4598, 87111, 0);
        }

        public static string hG() {
            return CachedStrings[4599] ?? DecodeString(4599, 87111, 0);
        }

        public static string hH() {
            return CachedStrings[4600] ?? DecodeString(4600, 87111, 0);
        }

        public static string hI() {
            return CachedStrings[4601] ?? DecodeString(4601, 87111, 0);
        }

        public static string hJ() {
            return CachedStrings[4602] ?? DecodeString(4602, 87111, 0);
        }

        public static string hK() {
            return CachedStrings[4603] ?? DecodeString(4603, 87111, 0);
        }

        public static string hL() {
            return CachedStrings[4604] ?? DecodeString(4604, 87111, 0);
        }

        public static string hM() {
            return CachedStrings[4605] ?? DecodeString(4605, 87111, 0);
        }

        public static string hN() {
            return CachedStrings[4606] ?? DecodeString(4606, 87111, 0);
        }

        public static string hO() {
            return CachedStrings[4607] ?? DecodeString(4607, 87111, 0);
        }

        public static string hP() {
            return CachedStrings[4608] ?? DecodeString(4608, 87111, 0);
        }

        public static string hQ() {
            return CachedStrings[4609] ?? DecodeString(4609, 87111, 0);
        }

        public static string hR() {
            return CachedStrings[4610] ?? DecodeString(4610, 87111, 0);
        }

        public static string hS() {
            return CachedStrings[4611] ?? DecodeString(4611, 87111, 0);
        }

        public static string hT() {
            return CachedStrings[4612] ?? DecodeString(4612, 87111, 0);
        }

        public static string hU() {
            return CachedStrings[4613] ?? DecodeString(4613, 87111, 0);
        }

        public static string hV() {
            return CachedStrings[4614] ?? DecodeString(4614, 87111, 0);
        }

        public static string hW() {
            return CachedStrings[4615] ?? DecodeString(4615, 87111, 0);
        }

        public static string hX() {
            return CachedStrings[4616] ?? DecodeString(4616, 87111, 0);
        }

        public static string hY() {
            return CachedStrings[4617] ?? DecodeString(4617, 87111, 0);
        }

        public static string hZ() {
            return CachedStrings[4618] ?? DecodeString(4618, 87111, 0);
        }

        public static string ha() {
            return CachedStrings[4619] ?? DecodeString(4619, 87111, 0);
        }

        public static string hb() {
            return CachedStrings[4620] ?? DecodeString(4620, 87111, 0);
        }

        public static string hc() {
            return CachedStrings[4621] ?? DecodeString(4621, 87111, 0);
        }

        public static string hd() {
            return CachedStrings[4622] ?? DecodeString(4622, 87111, 0);
        }

        public static string he() {
            return CachedStrings[4623] ?? DecodeString(4623, 87111, 0);
        }

        public static string hf() {
            return CachedStrings[4624] ?? DecodeString(4624, 87111, 0);
        }

        public static string hg() {
            return CachedStrings[4625] ?? DecodeString(4625, 87111, 0);
        }

        public static string hh() {
            return CachedStrings[4626] ?? DecodeString(4626, 87111, 0);
        }

        public static string hi() {
            return CachedStrings[4627] ?? DecodeString(4627, 87111, 0);
        }

        public static string hierarchyParentFileMarker() {
            return CachedStrings[4628] ?? DecodeString(4628, 87111, 0);
        }

        public static string hierarchyRotationFileMarker() {
            return CachedStrings[4629] ?? DecodeString(4629, 87111, 0);
        }

        public static string hj() {
            return CachedStrings[4630] ?? DecodeString(4630, 87111, 0);
        }

        public static string hk() {
            return CachedStrings[4631] ?? DecodeString(4631, 87111, 0);
        }

        public static string hl() {
            return CachedStrings[4632] ?? DecodeString(4632, 87111, 0);
        }

        public static string hm() {
            return CachedStrings[4633] ?? DecodeString(4633, 87111, 0);
        }

        public static string hn() {
            return CachedStrings[4634] ?? DecodeString(4634, 87111, 0);
        }

        public static string ho() {
            return CachedStrings[4635] ?? DecodeString(4635, 87111, 0);
        }

        public static string hp() {
            return CachedStrings[4636] ?? DecodeString(4636, 87111, 0);
        }

        public static string hq() {
            return CachedStrings[4637] ?? DecodeString(4637, 87111, 0);
        }

        public static string hr() {
            return CachedStrings[4638] ?? DecodeString(4638, 87111, 0);
        }

        public static string hs() {
            return CachedStrings[4639] ?? DecodeString(4639, 87111, 0);
        }

        public static string ht() {
            return CachedStrings[4640] ?? DecodeString(4640, 87111, 0);
        }

        public static string hu() {
            return CachedStrings[4641] ?? DecodeString(4641, 87111, 0);
        }

        public static string hv() {
            return CachedStrings[4642] ?? DecodeString(4642, 87111, 0);
        }

        public static string hw() {
            return CachedStrings[4643] ?? DecodeString(4643, 87111, 0);
        }

        public static string hx() {
            return CachedStrings[4644] ?? DecodeString(4644, 87111, 0);
        }

        public static string hy() {
            return CachedStrings[4645] ?? DecodeString(4645, 87111, 0);
        }

        public static string hz() {
            return CachedStrings[4646] ?? DecodeString(4646, 87111, 0);
        }

        public static string iD() {
            return CachedStrings[4647] ?? DecodeString(4647, 87111, 0);
        }

        public static string ia() {
            return CachedStrings[4648] ?? DecodeString(4648, 87111, 0);
        }

        public static string kF() {
            return CachedStrings[4649] ?? DecodeString(4649, 87111, 0);
        }

        public static string kT() {
            return CachedStrings[4650] ?? DecodeString(4650, 87111, 0);
        }

        public static string ke() {
            return CachedStrings[4651] ?? DecodeString(4651, 87111, 0);
        }

        public static string lA() {
            return CachedStrings[4652] ?? DecodeString(4652, 87111, 0);
        }

        public static string lB() {
            return CachedStrings[4653] ?? DecodeString(4653, 87111, 0);
        }

        public static string lC() {
            return CachedStrings[4654] ?? DecodeString(4654, 87111, 0);
        }

        public static string lD() {
            return CachedStrings[4655] ?? DecodeString(4655, 87111, 0);
        }

        public static string lE() {
            return CachedStrings[4656] ?? DecodeString(4656, 87111, 0);
        }

        public static string lF() {
            return CachedStrings[4657] ?? DecodeString(4657, 87111, 0);
        }

        public static string lG() {
            return CachedStrings[4658] ?? DecodeString(4658, 87111, 0);
        }

        public static string lH() {
            return CachedStrings[4659] ?? DecodeString(4659, 87111, 0);
        }

        public static string lI() {
            return CachedStrings[4660] ?? DecodeString(4660, 87111, 0);
        }

        public static string lJ() {
            return CachedStrings[4661] ?? DecodeString(4661, 87111, 0);
        }

        public static string lK() {
            return CachedStrings[4662] ?? DecodeString(4662, 87111, 0);
        }

        public static string lS() {
            return CachedStrings[4663] ?? DecodeString(4663, 87111, 0);
        }

        public static string lT() {
            return CachedStrings[4664] ?? DecodeString(4664, 87111, 0);
        }

        public static string lU() {
            return CachedStrings[4665] ?? DecodeString(4665, 87111, 0);
        }

        public static string la() {
            return CachedStrings[4666] ?? DecodeString(4666, 87111, 0);
        }

        public static string layerCreateFailedPrefix() {
            return CachedStrings[4667] ?? DecodeString(4667, 87111, 0);
        }

        public static string layerCreatedFormat() {
            return CachedStrings[4668] ?? DecodeString(4668, 87111, 0);
        }

        public static string layerFileMarker() {
            return CachedStrings[4669] ?? DecodeString(4669, 87111, 0);
        }

        public static string lb() {
            return CachedStrings[4670] ?? DecodeString(4670, 87111, 0);
        }

        public static string lc() {
            return CachedStrings[4671] ?? DecodeString(4671, 87111, 0);
        }

        public static string ld() {
            return CachedStrings[4672] ?? DecodeString(4672, 87111, 0);
        }

        public static string le() {
            return CachedStrings[4673] ?? DecodeString(4673, 87111, 0);
        }

        public static string lf() {
            return CachedStrings[4674] ?? DecodeString(4674, 87111, 0);
        }

        public static string lg() {
            return CachedStrings[4675] ?? DecodeString(4675, 87111, 0);
        }

        public static string lh() {
            return CachedStrings[4676] ?? DecodeString(4676, 87111, 0);
        }

        public static string li() {
            return CachedStrings[4677] ?? DecodeString(4677, 87111, 0);
        }

        public static string lj() {
            return CachedStrings[4678] ?? DecodeString(4678, 87111, 0);
        }

        public static string lq() {
            return CachedStrings[4679] ?? DecodeString(4679, 87111, 0);
        }

        public static string ls() {
            return CachedStrings[4680] ?? DecodeString(4680, 87111, 0);
        }

        public static string lz() {
            return CachedStrings[4681] ?? DecodeString(4681, 87111, 0);
        }

        public static string m() {
            return CachedStrings[4682] ?? DecodeString(4682, 87111, 0);
        }

        public static string mA() {
            return CachedStrings[4683] ?? DecodeString(4683, 87111, 0);
        }

        public static string mB() {
            return CachedStrings[4684] ?? DecodeString(4684, 87111, 0);
        }

        public static string mC() {
            return CachedStrings[4685] ?? DecodeString(4685, 87111, 0);
        }

        public static string mD() {
            return CachedStrings[4686] ?? DecodeString(4686, 87111, 0);
        }

        public static string mE() {
            return CachedStrings[4687] ?? DecodeString(4687, 87111, 0);
        }

        public static string mF() {
            return CachedStrings[4688] ?? DecodeString(4688, 87111, 0);
        }

        public static string mG() {
            return CachedStrings[4689] ?? DecodeString(4689, 87111, 0);
        }

        public static string mH() {
            return CachedStrings[4690] ?? DecodeString(4690, 87111, 0);
        }

        public static string mI() {
            return CachedStrings[4691] ?? DecodeString(4691, 87111, 0);
        }

        public static string mJ() {
            return CachedStrings[4692] ?? DecodeString(4692, 87111, 0);
        }

        public static string mK() {
            return CachedStrings[4693] ?? DecodeString(4693, 87111, 0);
        }

        public static string mL() {
            return CachedStrings[4694] ?? DecodeString(4694, 87111, 0);
        }

        public static string mM() {
            return CachedStrings[4695] ?? DecodeString(4695, 87111, 0);
        }

        public static string mN() {
            return CachedStrings[4696] ?? DecodeString(4696, 87111, 0);
        }

        public static string mO() {
            return CachedStrings[4697] ?? DecodeString(4697, 87111, 0);
        }

        public static string mP() {
            return CachedStrings[4698] ?? DecodeString(4698, 87111, 0);
        }

        public static string mQ() {
            return CachedStrings[4699] ?? DecodeString(4699, 87111, 0);
        }

        public static string mR() {
            return CachedStrings[4700] ?? DecodeString(4700, 87111, 0);
        }

        public static string mS() {
            return CachedStrings[4701] ?? DecodeString(4701, 87111, 0);
        }

        public static string mT() {
            return CachedStrings[4702] ?? DecodeString(4702, 87111, 0);
        }

        public static string mU() {
            return CachedStrings[4703] ?? DecodeString(4703, 87111, 0);
        }

        public static string mV() {
            return CachedStrings[4704] ?? DecodeString(4704, 87111, 0);
        }

        public static string mW() {
            return CachedStrings[4705] ?? DecodeString(4705, 87111, 0);
        }

        public static string mX() {
            return CachedStrings[4706] ?? DecodeString(4706, 87111, 0);
        }

        public static string mY() {
            return CachedStrings[4707] ?? DecodeString(4707, 87111, 0);
        }

        public static string mZ() {
            return CachedStrings[4708] ?? DecodeString(4708, 87111, 0);
        }

        public static string ma() {
            return CachedStrings[4709] ?? DecodeString(4709, 87111, 0);
        }

        public static string mb() {
            return CachedStrings[4710] ?? DecodeString(4710, 87111, 0);
        }

        public static string mc() {
            return CachedStrings[4711] ?? DecodeString(4711, 87111, 0);
        }

        public static string md() {
            return CachedStrings[4712] ?? DecodeString(4712, 87111, 0);
        }

        public static string me() {
            return CachedStrings[4713] ?? DecodeString(4713, 87111, 0);
        }

        public static string mf() {
            return CachedStrings[4714] ?? DecodeString(4714, 87111, 0);
        }

        public static string mg() {
            return CachedStrings[4715] ?? DecodeString(4715, 87111, 0);
        }

        public static string mh() {
            return CachedStrings[4716] ?? DecodeString(4716, 87111, 0);
        }

        public static string mi() {
            return CachedStrings[4717] ?? DecodeString(4717, 87111, 0);
        }

        public static string mj() {
            return CachedStrings[4718] ?? DecodeString(4718, 87111, 0);
        }

        public static string mk() {
            return CachedStrings[4719] ?? DecodeString(4719, 87111, 0);
        }

        public static string ml() {
            return CachedStrings[4720] ?? DecodeString(4720, 87111, 0);
        }

        public static string mm() {
            return CachedStrings[4721] ?? DecodeString(4721, 87111, 0);
        }

        public static string mn() {
            return CachedStrings[4722] ?? DecodeString(4722, 87111, 0);
        }

        public static string mo() {
            return CachedStrings[4723] ?? DecodeString(4723, 87111, 0);
        }

        public static string mp() {
            return CachedStrings[4724] ?? DecodeString(4724, 87111, 0);
        }

        public static string mq() {
            return CachedStrings[4725] ?? DecodeString(4725, 87111, 0);
        }

        public static string mr() {
            return CachedStrings[4726] ?? DecodeString(4726, 87111, 0);
        }

        public static string ms() {
            return CachedStrings[4727] ?? DecodeString(4727, 87111, 0);
        }

        public static string mt() {
            return CachedStrings[4728] ?? DecodeString(4728, 87111, 0);
        }

        public static string mu() {
            return CachedStrings[4729] ?? DecodeString(4729, 87111, 0);
        }

        public static string mv() {
            return CachedStrings[4730] ?? DecodeString(4730, 87111, 0);
        }

        public static string mw() {
            return CachedStrings[4731] ?? DecodeString(4731, 87111, 0);
        }

        public static string mx() {
            return CachedStrings[4732] ?? DecodeString(4732, 87111, 0);
        }

        public static string my() {
            return CachedStrings[4733] ?? DecodeString(4733, 87111, 0);
        }

        public static string mz() {
            return CachedStrings[4734] ?? DecodeString(4734, 87111, 0);
        }

        public static string n() {
            return CachedStrings[4735] ?? DecodeString(4735, 87111, 0);
        }

        public static string nA() {
            return CachedStrings[4736] ?? DecodeString(4736, 87111, 0);
        }

        public static string nB() {
            return CachedStrings[4737] ?? DecodeString(4737, 87111, 0);
        }

        public static string nC() {
            return CachedStrings[4738] ?? DecodeString(4738, 87111, 0);
        }

        public static string nD() {
            return CachedStrings[4739] ?? DecodeString(4739, 87111, 0);
        }

        public static string nE() {
            return CachedStrings[4740] ?? DecodeString(4740, 87111, 0);
        }

        public static string nF() {
            return CachedStrings[4741] ?? DecodeString(4741, 87111, 0);
        }

        public static string nG() {
            return CachedStrings[4742] ?? DecodeString(4742, 87111, 0);
        }

        public static string nH() {
            return CachedStrings[4743] ?? DecodeString(4743, 87111, 0);
        }

        public static string nI() {
            return CachedStrings[4744] ?? DecodeString(4744, 87111, 0);
        }

        public static string nJ() {
            return CachedStrings[4745] ?? DecodeString(4745, 87111, 0);
        }

        public static string nK() {
            return CachedStrings[4746] ?? DecodeString(4746, 87111, 0);
        }

        public static string nL() {
            return CachedStrings[4747] ?? DecodeString(4747, 87111, 0);
        }

        public static string nM() {
            return CachedStrings[4748] ?? DecodeString(4748, 87111, 0);
        }

        public static string nN() {
            return CachedStrings[4749] ?? DecodeString(4749, 87111, 0);
        }

        public static string nO() {
            return CachedStrings[4750] ?? DecodeString(4750, 87111, 0);
        }

        public static string na() {
            return CachedStrings[4751] ?? DecodeString(4751, 87111, 0);
        }

        public static string nb() {
            return CachedStrings[4752] ?? DecodeString(4752, 87111, 0);
        }

        public static string nc() {
            return CachedStrings[4753] ?? DecodeString(4753, 87111, 0);
        }

        public static string nd() {
            return CachedStrings[4754] ?? DecodeString(4754, 87111, 0);
        }

        public static string ne() {
            return CachedStrings[4755] ?? DecodeString(4755, 87111, 0);
        }

        public static string nf() {
            return CachedStrings[4756] ?? DecodeString(4756, 87111, 0);
        }

        public static string ng() {
            return CachedStrings[4757] ?? DecodeString(4757, 87111, 0);
        }

        public static string nh() {
            return CachedStrings[4758] ?? DecodeString(4758, 87111, 0);
        }

        public static string ni() {
            return CachedStrings[4759] ?? DecodeString(4759, 87111, 0);
        }

        public static string nj() {
            return CachedStrings[4760] ?? DecodeString(4760, 87111, 0);
        }

        public static string nk() {
            return CachedStrings[4761] ?? DecodeString(4761, 87111, 0);
        }

        public static string nl() {
            return CachedStrings[4762] ?? DecodeString(4762, 87111, 0);
        }

        public static string nm() {
            return CachedStrings[4763] ?? DecodeString(4763, 87111, 0);
        }

        public static string nn() {
            return CachedStrings[4764] ?? DecodeString(4764, 87111, 0);
        }

        public static string o() {
            return CachedStrings[4765] ?? DecodeString(4765, 87111, 0);
        }

        public static string oG() {
            return CachedStrings[4766] ?? DecodeString(4766, 87111, 0);
        }

        public static string oI() {
            return CachedStrings[4767] ?? DecodeString(4767, 87111, 0);
        }

        public static string oJ() {
            return CachedStrings[4768] ?? DecodeString(4768, 87111, 0);
        }

        public static string oK() {
            return CachedStrings[4769] ?? DecodeString(4769, 87111, 0);
        }

        public static string oL() {
            return CachedStrings[4770] ?? DecodeString(4770, 87111, 0);
        }

        public static string oM() {
            return CachedStrings[4771] ?? DecodeString(4771, 87111, 0);
        }

        public static string oN() {
            return CachedStrings[4772] ?? DecodeString(4772, 87111, 0);
        }

        public static string oO() {
            return CachedStrings[4773] ?? DecodeString(4773, 87111, 0);
        }

        public static string oP() {
            return CachedStrings[4774] ?? DecodeString(4774, 87111, 0);
        }

        public static string oQ() {
            return CachedStrings[4775] ?? DecodeString(4775, 87111, 0);
        }

        public static string oc() {
            return CachedStrings[4776] ?? DecodeString(4776, 87111, 0);
        }

        public static string od() {
            return CachedStrings[4777] ?? DecodeString(4777, 87111, 0);
        }

        public static string og() {
            return CachedStrings[4778] ?? DecodeString(4778, 87111, 0);
        }

        public static string oh() {
            return CachedStrings[4779] ?? DecodeString(4779, 87111, 0);
        }

        public static string oi() {
            return CachedStrings[4780] ?? DecodeString(4780, 87111, 0);
        }

        public static string oj() {
            return CachedStrings[4781] ?? DecodeString(4781, 87111, 0);
        }

        public static string ok() {
            return CachedStrings[4782] ?? DecodeString(4782, 87111, 0);
        }

        public static string ol() {
            return CachedStrings[4783] ?? DecodeString(4783, 87111, 0);
        }

        public static string om() {
            return CachedStrings[4784] ?? DecodeString(4784, 87111, 0);
        }

        public static string on() {
            return CachedStrings[4785] ?? DecodeString(4785, 87111, 0);
        }

        public static string oo() {
            return CachedStrings[4786] ?? DecodeString(4786, 87111, 0);
        }

        public static string op() {
            return CachedStrings[4787] ?? DecodeString(4787, 87111, 0);
        }

        public static string ot() {
            return CachedStrings[4788] ?? DecodeString(4788, 87111, 0);
        }

        public static string p() {
            return CachedStrings[4789] ?? DecodeString(4789, 87111, 0);
        }

        public static string pE() {
            return CachedStrings[4790] ?? DecodeString(4790, 87111, 0);
        }

        public static string pF() {
            return CachedStrings[4791] ?? DecodeString(4791, 87111, 0);
        }

        public static string pG() {
            return CachedStrings[4792] ?? DecodeString(4792, 87111, 0);
        }

        public static string pH() {
            return CachedStrings[4793] ?? DecodeString(4793, 87111, 0);
        }

        public static string pI() {
            return CachedStrings[4794] ?? DecodeString(4794, 87111, 0);
        }

        public static string pJ() {
            return CachedStrings[4795] ?? DecodeString(4795, 87111, 0);
        }

        public static string pK() {
            return CachedStrings[4796] ?? DecodeString(4796, 87111, 0);
        }

        public static string pL() {
            return CachedStrings[4797] ?? DecodeString(4797, 87111, 0);
        }

        public static string pM() {
            return CachedStrings[4798] ?? DecodeString(4798, 87111, 0);
        }

        public static string pN() {
            return CachedStrings[4799] ?? DecodeString(4799, 87111, 0);
        }

        public static string pO() {
            return CachedStrings[4800] ?? DecodeString(4800, 87111, 0);
        }

        public static string pP() {
            return CachedStrings[4801] ?? DecodeString(4801, 87111, 0);
        }

        public static string pQ() {
            return CachedStrings[4802] ?? DecodeString(4802, 87111, 0);
        }

        public static string pR() {
            return CachedStrings[4803] ?? DecodeString(4803, 87111, 0);
        }

        public static string pS() {
            return CachedStrings[4804] ?? DecodeString(4804, 87111, 0);
        }

        public static string pT() {
            return CachedStrings[4805] ?? DecodeString(4805, 87111, 0);
        }

        public static string pU() {
            return CachedStrings[4806] ?? DecodeString(4806, 87111, 0);
        }

        public static string pV() {
            return CachedStrings[4807] ?? DecodeString(4807, 87111, 0);
        }

        public static string pW() {
            return CachedStrings[4808] ?? DecodeString(4808, 87111, 0);
        }

        public static string pX() {
            return CachedStrings[4809] ?? DecodeString(4809, 87111, 0);
        }

        public static string pY() {
            return CachedStrings[4810] ?? DecodeString(4810, 87111, 0);
        }

        public static string pZ() {
            return CachedStrings[4811] ?? DecodeString(4811, 87111, 0);
        }

        public static string pa() {
            return CachedStrings[4812] ?? DecodeString(4812, 87111, 0);
        }

        public static string pd() {
            return CachedStrings[4813] ?? DecodeString(4813, 87111, 0);
        }

        public static string pe() {
            return CachedStrings[4814] ?? DecodeString(4814, 87111, 0);
        }

        public static string pf() {
            return CachedStrings[4815] ?? DecodeString(4815, 87111, 0);
        }

        public static string pg() {
            return CachedStrings[4816] ?? DecodeString(4816, 87111, 0);
        }

        public static string ph() {
            return CachedStrings[4817] ?? DecodeString(4817, 87111, 0);
        }

        public static string pi() {
            return CachedStrings[4818] ?? DecodeString(4818, 87111, 0);
        }

        public static string pj() {
            return CachedStrings[4819] ?? DecodeString(4819, 87111, 0);
        }

        public static string pk() {
            return CachedStrings[4820] ?? DecodeString(4820, 87111, 0);
        }

        public static string pl() {
            return CachedStrings[4821] ?? DecodeString(4821, 87111, 0);
        }

        public static string pm() {
            return CachedStrings[4822] ?? DecodeString(4822, 87111, 0);
        }

        public static string pn() {
            return CachedStrings[4823] ?? DecodeString(4823, 87111, 0);
        }

        public static string po() {
            return CachedStrings[4824] ?? DecodeString(4824, 87111, 0);
        }

        public static string pp() {
            return CachedStrings[4825] ?? DecodeString(4825, 87111, 0);
        }

        public static string pq() {
            return CachedStrings[4826] ?? DecodeString(4826, 87111, 0);
        }

        public static string pr() {
            return CachedStrings[4827] ?? DecodeString(4827, 87111, 0);
        }

        public static string prefabAssetPathMissing() {
            return CachedStrings[4828] ?? DecodeString(4828, 87111, 0);
        }

        public static string prefabCreationFailed() {
            return CachedStrings[4829] ?? DecodeString(4829, 87111, 0);
        }

        public static string ps() {
            return CachedStrings[4830] ?? DecodeString(4830, 87111, 0);
        }

        public static string pt() {
            return CachedStrings[4831] ?? DecodeString(4831, 87111, 0);
        }

        public static string pu() {
            return CachedStrings[4832] ?? DecodeString(4832, 87111, 0);
        }

        public static string pv() {
            return CachedStrings[4833] ?? DecodeString(4833, 87111, 0);
        }

        public static string pw() {
            return CachedStrings[4834] ?? DecodeString(4834, 87111, 0);
        }

        public static string px() {
            return CachedStrings[4835] ?? DecodeString(4835, 87111, 0);
        }

        public static string py() {
            return CachedStrings[4836] ?? DecodeString(4836, 87111, 0);
        }

        public static string pz() {
            return CachedStrings[4837] ?? DecodeString(4837, 87111, 0);
        }

        public static string q() {
            return CachedStrings[4838] ?? DecodeString(4838, 87111, 0);
        }

        public static string qK() {
            return CachedStrings[4839] ?? DecodeString(4839, 87111, 0);
        }

        public static string qL() {
            return CachedStrings[4840] ?? DecodeString(4840, 87111, 0);
        }

        public static string qM() {
            return CachedStrings[4841] ?? DecodeString(4841, 87111, 0);
        }

        public static string qN() {
            return CachedStrings[4842] ?? DecodeString(4842, 87111, 0);
        }

        public static string qO() {
            return CachedStrings[4843] ?? DecodeString(4843, 87111, 0);
        }

        public static string qP() {
            return CachedStrings[4844] ?? DecodeString(4844, 87111, 0);
        }

        public static string qQ() {
            return CachedStrings[4845] ?? DecodeString(4845, 87111, 0);
        }

        public static string qR() {
            return CachedStrings[4846] ?? DecodeString(4846, 87111, 0);
        }

        public static string qS() {
            return CachedStrings[4847] ?? DecodeString(4847, 87111, 0);
        }

        public static string qT() {
            return CachedStrings[4848] ?? DecodeString(4848, 87111, 0);
        }

        public static string qU() {
            return CachedStrings[4849] ?? DecodeString(4849, 87111, 0);
        }

        public static string qV() {
            return CachedStrings[4850] ?? DecodeString(4850, 87111, 0);
        }

        public static string qW() {
            return CachedStrings[4851] ?? DecodeString(4851, 87111, 0);
        }

        public static string qX() {
            return CachedStrings[4852] ?? DecodeString(4852, 87111, 0);
        }

        public static string qY() {
            return CachedStrings[4853] ?? DecodeString(4853, 87111, 0);
        }

        public static string qZ() {
            return CachedStrings[4854] ?? DecodeString(4854, 87111, 0);
        }

        public static string qa() {
            return CachedStrings[4855] ?? DecodeString(4855, 87111, 0);
        }

        public static string qj() {
            return CachedStrings[4856] ?? DecodeString(4856, 87111, 0);
        }

        public static string qk() {
            return CachedStrings[4857] ?? DecodeString(4857, 87111, 0);
        }

        public static string ql() {
            return CachedStrings[4858] ?? DecodeString(4858, 87111, 0);
        }

        public static string qm() {
            return CachedStrings[4859] ?? DecodeString(4859, 87111, 0);
        }

        public static string qn() {
            return CachedStrings[4860] ?? DecodeString(4860, 87111, 0);
        }

        public static string qo() {
            return CachedStrings[4861] ?? DecodeString(4861, 87111, 0);
        }

        public static string qp() {
            return CachedStrings[4862] ?? DecodeString(4862, 87111, 0);
        }

        public static string qq() {
            return CachedStrings[4863] ?? DecodeString(4863, 87111, 0);
        }

        public static string qr() {
            return CachedStrings[4864] ?? DecodeString(4864, 87111, 0);
        }

        public static string qs() {
            return CachedStrings[4865] ?? DecodeString(4865, 87111, 0);
        }

        public static string qt() {
            return CachedStrings[4866] ?? DecodeString(4866, 87111, 0);
        }

        public static string qu() {
            return CachedStrings[4867] ?? DecodeString(4867, 87111, 0);
        }

        public static string qv() {
            return CachedStrings[4868] ?? DecodeString(4868, 87111, 0);
        }

        public static string qw() {
            return CachedStrings[4869] ?? DecodeString(4869, 87111, 0);
        }

        public static string qx() {
            return CachedStrings[4870] ?? DecodeString(4870, 87111, 0);
        }

        public static string qy() {
            return CachedStrings[4871] ?? DecodeString(4871, 87111, 0);
        }

        public static string qz() {
            return CachedStrings[4872] ?? DecodeString(4872, 87111, 0);
        }

        public static string r() {
            return CachedStrings[4873] ?? DecodeString(4873, 87111, 0);
        }

        public static string rR() {
            return CachedStrings[4874] ?? DecodeString(4874, 87111, 0);
        }

        public static string rW() {
            return CachedStrings[4875] ?? DecodeString(4875, 87111, 0);
        }

        public static string rX() {
            return CachedStrings[4876] ?? DecodeString(4876, 87111, 0);
        }

        public static string rY() {
            return CachedStrings[4877] ?? DecodeString(4877, 87111, 0);
        }

        public static string rZ() {
            return CachedStrings[4878] ?? DecodeString(4878, 87111, 0);
        }

        public static string renameFileMarker() {
            return CachedStrings[4879] ?? DecodeString(4879, 87111, 0);
        }

        public static string rf() {
            return CachedStrings[4880] ?? DecodeString(4880, 87111, 0);
        }

        public static string rw() {
            return CachedStrings[4881] ?? DecodeString(4881, 87111, 0);
        }

        public static string rx() {
            return CachedStrings[4882] ?? DecodeString(4882, 87111, 0);
        }

        public static string ry() {
            return CachedStrings[4883] ?? DecodeString(4883, 87111, 0);
        }

        public static string rz() {
            return CachedStrings[4884] ?? DecodeString(4884, 87111, 0);
        }

        public static string s() {
            return CachedStrings[4885] ?? DecodeString(4885, 87111, 0);
        }

        public static string sA() {
            return CachedStrings[4886] ?? DecodeString(4886, 87111, 0);
        }

        public static string sB() {
            return CachedStrings[4887] ?? DecodeString(4887, 87111, 0);
        }

        public static string sC() {
            return CachedStrings[4888] ?? DecodeString(4888, 87111, 0);
        }

        public static string sK() {
            return CachedStrings[4889] ?? DecodeString(4889, 87111, 0);
        }

        public static string sa() {
            return CachedStrings[4890] ?? DecodeString(4890, 87111, 0);
        }

        public static string sb() {
            return CachedStrings[4891] ?? DecodeString(4891, 87111, 0);
        }

        public static string sc() {
            return CachedStrings[4892] ?? DecodeString(4892, 87111, 0);
        }

        public static string t() {
            return CachedStrings[4893] ?? DecodeString(4893, 87111, 0);
        }

        public static string tF() {
            return CachedStrings[4894] ?? DecodeString(4894, 87111, 0);
        }

        public static string tI() {
            return CachedStrings[4895] ?? DecodeString(4895, 87111, 0);
        }

        public static string tJ() {
            return CachedStrings[4896] ?? DecodeString(4896, 87111, 0);
        }

        public static string tK() {
            return CachedStrings[4897] ?? DecodeString(4897, 87111, 0);
        }

        public static string tL() {
            return CachedStrings[4898] ?? DecodeString(4898, 87111, 0);
        }

        public static string tM() {
            return CachedStrings[4899] ?? DecodeString(4899, 87111, 0);
        }

        public static string tY() {
            return CachedStrings[4900] ?? DecodeString(4900, 87111, 0);
        }

        public static string tagCreateFailedPrefix() {
            return CachedStrings[4901] ?? DecodeString(4901, 87111, 0);
        }

        public static string tagCreatedInProjectSuffix() {
            return CachedStrings[4902] ?? DecodeString(4902, 87111, 0);
        }

        public static string tagCreatedPrefix() {
            return CachedStrings[4903] ?? DecodeString(4903, 87111, 0);
        }

        public static string tagLayerFileMarker() {
            return CachedStrings[4904] ?? DecodeString(4904, 87111, 0);
        }

        public static string th() {
            return CachedStrings[4905] ?? DecodeString(4905, 87111, 0);
        }

        public static string ti() {
            return CachedStrings[4906] ?? DecodeString(4906, 87111, 0);
        }

        public static string tj() {
            return CachedStrings[4907] ?? DecodeString(4907, 87111, 0);
        }

        public static string tk() {
            return CachedStrings[4908] ?? DecodeString(4908, 87111, 0);
        }

        public static string tl() {
            return CachedStrings[4909] ?? DecodeString(4909, 87111, 0);
        }

        public static string tm() {
            return CachedStrings[4910] ?? DecodeString(4910, 87111, 0);
        }

        public static string transformFileMarker() {
            return CachedStrings[4911] ?? DecodeString(4911, 87111, 0);
        }

        public static string u() {
            return CachedStrings[4912] ?? DecodeString(4912, 87111, 0);
        }

        public static string uA() {
            return CachedStrings[4913] ?? DecodeString(4913, 87111, 0);
        }

        public static string uB() {
            return CachedStrings[4914] ?? DecodeString(4914, 87111, 0);
        }

        public static string uC() {
            return CachedStrings[4915] ?? DecodeString(4915, 87111, 0);
        }

        public static string uD() {
            return CachedStrings[4916] ?? DecodeString(4916, 87111, 0);
        }

        public static string uE() {
            return CachedStrings[4917] ?? DecodeString(4917, 87111, 0);
        }

        public static string uF() {
            return CachedStrings[4918] ?? DecodeString(4918, 87111, 0);
        }

        public static string uG() {
            return CachedStrings[4919] ?? DecodeString(4919, 87111, 0);
        }

        public static string uH() {
            return CachedStrings[4920] ?? DecodeString(4920, 87111, 0);
        }

        public static string uI() {
            return CachedStrings[4921] ?? DecodeString(4921, 87111, 0);
        }

        public static string uJ() {
            return CachedStrings[4922] ?? DecodeString(4922, 87111, 0);
        }

        public static string uK() {
            return CachedStrings[4923] ?? DecodeString(4923, 87111, 0);
        }

        public static string uL() {
            return CachedStrings[4924] ?? DecodeString(4924, 87111, 0);
        }

        public static string uM() {
            return CachedStrings[4925] ?? DecodeString(4925, 87111, 0);
        }

        public static string uN() {
            return CachedStrings[4926] ?? DecodeString(4926, 87111, 0);
        }

        public static string ua() {
            return CachedStrings[4927] ?? DecodeString(4927, 87111, 0);
        }

        public static string ub() {
            return CachedStrings[4928] ?? DecodeString(4928, 87111, 0);
        }

        public static string uc() {
            return CachedStrings[4929] ?? DecodeString(4929, 87111, 0);
        }

        public static string ud() {
            return CachedStrings[4930] ?? DecodeString(4930, 87111, 0);
        }

        public static string ue() {
            return CachedStrings[4931] ?? DecodeString(4931, 87111, 0);
        }

        public static string uf() {
            return CachedStrings[4932] ?? DecodeString(4932, 87111, 0);
        }

        public static string ug() {
            return CachedStrings[4933] ?? DecodeString(4933, 87111, 0);
        }

        public static string uh() {
            return CachedStrings[4934] ?? DecodeString(4934, 87111, 0);
        }

        public static string ui() {
            return CachedStrings[4935] ?? DecodeString(4935, 87111, 0);
        }

        public static string uj() {
            return CachedStrings[4936] ?? DecodeString(4936, 87111, 0);
        }

        public static string uk() {
            return CachedStrings[4937] ?? DecodeString(4937, 87111, 0);
        }

        public static string ul() {
            return CachedStrings[4938] ?? DecodeString(4938, 87111, 0);
        }

        public static string um() {
            return CachedStrings[4939] ?? DecodeString(4939, 87111, 0);
        }

        public static string v() {
            return CachedStrings[4940] ?? DecodeString(4940, 87111, 0);
        }

        public static string vA() {
            return CachedStrings[4941] ?? DecodeString(4941, 87111, 0);
        }

        public static string vB() {
            return CachedStrings[4942] ?? DecodeString(4942, 87111, 0);
        }

        public static string vC() {
            return CachedStrings[4943] ?? DecodeString(4943, 87111, 0);
        }

        public static string vQ() {
            return CachedStrings[4944] ?? DecodeString(4944, 87111, 0);
        }

        public static string vR() {
            return CachedStrings[4945] ?? DecodeString(4945, 87111, 0);
        }

        public static string vS() {
            return CachedStrings[4946] ?? DecodeString(4946, 87111, 0);
        }

        public static string vT() {
            return CachedStrings[4947] ?? DecodeString(4947, 87111, 0);
        }

        public static string vU() {
            return CachedStrings[4948] ?? DecodeString(4948, 87111, 0);
        }

        public static string vV() {
            return CachedStrings[4949] ?? DecodeString(4949, 87111, 0);
        }

        public static string vW() {
            return CachedStrings[4950] ?? DecodeString(4950, 87111, 0);
        }

        public static string vX() {
            return CachedStrings[4951] ?? DecodeString(4951, 87111, 0);
        }

        public static string vY() {
            return CachedStrings[4952] ?? DecodeString(4952, 87111, 0);
        }

        public static string vZ() {
            return CachedStrings[4953] ?? DecodeString(4953, 87111, 0);
        }

        public static string va() {
            return CachedStrings[4954] ?? DecodeString(4954, 87111, 0);
        }

        public static string vb() {
            return CachedStrings[4955] ?? DecodeString(4955, 87111, 0);
        }

        public static string vc() {
            return CachedStrings[4956] ?? DecodeString(4956, 87111, 0);
        }

        public static string vq() {
            return CachedStrings[4957] ?? DecodeString(4957, 87111, 0);
        }

        public static string vr() {
            return CachedStrings[4958] ?? DecodeString(4958, 87111, 0);
        }

        public static string vs() {
            return CachedStrings[4959] ?? DecodeString(4959, 87111, 0);
        }

        public static string vt() {
            return CachedStrings[4960] ?? DecodeString(4960, 87111, 0);
        }

        public static string vu() {
            return CachedStrings[4961] ?? DecodeString(4961, 87111, 0);
        }

        public static string vv() {
            return CachedStrings[4962] ?? DecodeString(4962, 87111, 0);
        }

        public static string vw() {
            return CachedStrings[4963] ?? DecodeString(4963, 87111, 0);
        }

        public static string vx() {
            return CachedStrings[4964] ?? DecodeString(4964, 87111, 0);
        }

        public static string vy() {
            return CachedStrings[4965] ?? DecodeString(4965, 87111, 0);
        }

        public static string vz() {
            return CachedStrings[4966] ?? DecodeString(4966, 87111, 0);
        }

        public static string w() {
            return CachedStrings[4967] ?? DecodeString(4967, 87111, 0);
        }

        public static string wA() {
            return CachedStrings[4968] ?? DecodeString(4968, 87111, 0);
        }

        public static string wB() {
            return CachedStrings[4969] ?? DecodeString(4969, 87111, 0);
        }

        public static string wC() {
            return CachedStrings[4970] ?? DecodeString(4970, 87111, 0);
        }

        public static string wO() {
            return CachedStrings[4971] ?? DecodeString(4971, 87111, 0);
        }

        public static string wP() {
            return CachedStrings[4972] ?? DecodeString(4972, 87111, 0);
        }

        public static string wQ() {
            return CachedStrings[4973] ?? DecodeString(4973, 87111, 0);
        }

        public static string wR() {
            return CachedStrings[4974] ?? DecodeString(4974, 87111, 0);
        }

        public static string wS() {
            return CachedStrings[4975] ?? DecodeString(4975, 87111, 0);
        }

        public static string wT() {
            return CachedStrings[4976] ?? DecodeString(4976, 87111, 0);
        }

        public static string wU() {
            return CachedStrings[4977] ?? DecodeString(4977, 87111, 0);
        }

        public static string wV() {
            return CachedStrings[4978] ?? DecodeString(4978, 87111, 0);
        }

        public static string wa() {
            return CachedStrings[4979] ?? DecodeString(4979, 87111, 0);
        }

        public static string wb() {
            return CachedStrings[4980] ?? DecodeString(4980, 87111, 0);
        }

        public static string wm() {
            return CachedStrings[4981] ?? DecodeString(4981, 87111, 0);
        }

        public static string wn() {
            return CachedStrings[4982] ?? DecodeString(4982, 87111, 0);
        }

        public static string wo() {
            return CachedStrings[4983] ?? DecodeString(4983, 87111, 0);
        }

        public static string wp() {
            return CachedStrings[4984] ?? DecodeString(4984, 87111, 0);
        }

        public static string wq() {
            return CachedStrings[4985] ?? DecodeString(4985, 87111, 0);
        }

        public static string wr() {
            return CachedStrings[4986] ?? DecodeString(4986, 87111, 0);
        }

        public static string ws() {
            return CachedStrings[4987] ?? DecodeString(4987, 87111, 0);
        }

        public static string wt() {
            return CachedStrings[4988] ?? DecodeString(4988, 87111, 0);
        }

        public static string wu() {
            return CachedStrings[4989] ?? DecodeString(4989, 87111, 0);
        }

        public static string wv() {
            return CachedStrings[4990] ?? DecodeString(4990, 87111, 0);
        }

        public static string x() {
            return CachedStrings[4991] ?? DecodeString(4991, 87111, 0);
        }

        public static string xS() {
            return CachedStrings[4992] ?? DecodeString(4992, 87111, 0);
        }

        public static string yA() {
            return CachedStrings[4993] ?? DecodeString(4993, 87111, 0);
        }

        public static string yf() {
            return CachedStrings[4994] ?? DecodeString(4994, 87111, 0);
        }

        public static string zG() {
            return CachedStrings[4995] ?? DecodeString(4995, 87111, 0);
        }

        public static string zH() {
            return CachedStrings[4996] ?? DecodeString(4996, 87111, 0);
        }

        public static string zI() {
            return CachedStrings[4997] ?? DecodeString(4997, 87111, 0);
        }

        public static string zJ() {
            return CachedStrings[4998] ?? DecodeString(4998, 87111, 0);
        }

        public static string zK() {
            return CachedStrings[4999] ?? DecodeString(4999, 87111, 0);
        }

        public static string zL() {
            return CachedStrings[5000] ?? DecodeString(5000, 87111, 0);
        }

        public static string zM() {
            return CachedStrings[5001] ?? DecodeString(5001, 87111, 0);
        }

        public static string zN() {
            return CachedStrings[5002] ?? DecodeString(5002, 87111, 0);
        }

        public static string zO() {
            return CachedStrings[5003] ?? DecodeString(5003, 87111, 0);
        }

        public static string zP() {
            return CachedStrings[5004] ?? DecodeString(5004, 87111, 0);
        }

        public static string zQ() {
            return CachedStrings[5005] ?? DecodeString(5005, 87111, 0);
        }

        public static string zR() {
            return CachedStrings[5006] ?? DecodeString(5006, 87111, 0);
        }

        public static string zS() {
            return CachedStrings[5007] ?? DecodeString(5007, 87111, 0);
        }

        public static string zT() {
            return CachedStrings[5008] ?? DecodeString(5008, 87111, 0);
        }

        public static string zU() {
            return CachedStrings[5009] ?? DecodeString(5009, 87111, 0);
        }

        public static string zV() {
            return CachedStrings[5010] ?? DecodeString(5010, 87111, 0);
        }

        public static string zW() {
            return CachedStrings[5011] ?? DecodeString(5011, 87111, 0);
        }

        public static string zY() {
            return CachedStrings[5012] ?? DecodeString(5012, 87111, 0);
        }

        public static string zZ() {
            return CachedStrings[5013] ?? DecodeString(5013, 87111, 0);
        }

        public static string zg() {
            return CachedStrings[5014] ?? DecodeString(5014, 87111, 0);
        }

        public static string zh() {
            return CachedStrings[5015] ?? DecodeString(5015, 87111, 0);
        }

        public static string zi() {
            return CachedStrings[5016] ?? DecodeString(5016, 87111, 0);
        }

        public static string zj() {
            return CachedStrings[5017] ?? DecodeString(5017, 87111, 0);
        }

        public static string zk() {
            return CachedStrings[5018] ?? DecodeString(5018, 87111, 0);
        }

        public static string zl() {
            return CachedStrings[5019] ?? DecodeString(5019, 87111, 0);
        }

        public static string zm() {
            return CachedStrings[5020] ?? DecodeString(5020, 87111, 0);
        }

        public static string zn() {
            return CachedStrings[5021] ?? DecodeString(5021, 87111, 0);
        }

        public static string zo() {
            return CachedStrings[5022] ?? DecodeString(5022, 87111, 0);
        }

        public static string zp() {
            return CachedStrings[5023] ?? DecodeString(5023, 87111, 0);
        }

        public static string zq() {
            return CachedStrings[5024] ?? DecodeString(5024, 87111, 0);
        }

        public static string zr() {
            return CachedStrings[5025] ?? DecodeString(5025, 87111, 0);
        }

        public static string zs() {
            return CachedStrings[5026] ?? DecodeString(5026, 87111, 0);
        }

        public static string zt() {
            return CachedStrings[5027] ?? DecodeString(5027, 87111, 0);
        }

        public static string zu() {
            return CachedStrings[5028] ?? DecodeString(5028, 87111, 0);
        }

        public static string zv() {
            return CachedStrings[5029] ?? DecodeString(5029, 87111, 0);
        }

        public static string zy() {
            return CachedStrings[5030] ?? DecodeString(5030, 87111, 0);
        }

        public static string zz() {
            return CachedStrings[5031] ?? DecodeString(5031, 87111, 0);
        }

    }
}
