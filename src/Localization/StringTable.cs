#pragma warning disable 0219

namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// Entry 1059 opens the run at offset 35773 with length 14, so it covers 35773 up to but
        /// not including 35787, the offset where entry 1060 begins.
        /// </summary>
        public static string LoadString1059() {
            // The null-coalescing operator evaluates DecodeString only when CachedStrings[1059] is
            // null; a non-null cached value is returned without any decoding. If DecodeString
            // itself returns null, this method returns null too.
            return CachedStrings[1059] ?? DecodeString(1059, 35773, 14);
        }

        /// <summary>
        /// The same number appears three times in each accessor: in the method name, as the
        /// CachedStrings index and as the first DecodeString argument. Keeping all three equal ties
        /// the cached slot to the range that fills it.
        /// </summary>
        public static string LoadString1060() {
            // Offset 35787 is 35773 + 14, the end of entry 1059. This pattern, offset equals
            // previous offset plus previous length, holds for every accessor here.
            return CachedStrings[1060] ?? DecodeString(1060, 35787, 14);
        }

        public static string LoadString1061() {
            // Length 20 from 35801 ends at 35821, which is exactly where entry 1062 starts.
            return CachedStrings[1061] ?? DecodeString(1061, 35801, 20);
        }

        public static string LoadString1062() {
            // Worked step: 35821 + 11 = 35832, the offset passed by entry 1063.
            return CachedStrings[1062] ?? DecodeString(1062, 35821, 11);
        }

        public static string LoadString1063() {
            return CachedStrings[1063] ?? DecodeString(1063, 35832, 10);
        }

        public static string LoadString1064() {
            return CachedStrings[1064] ?? DecodeString(1064, 35842, 22);
        }

        public static string LoadString1065() {
            // Entry 1065 spans 24 units, 35864 to 35888; entry 1066 picks up at 35888.
            return CachedStrings[1065] ?? DecodeString(1065, 35864, 24);
        }

        public static string LoadString1066() {
            return CachedStrings[1066] ?? DecodeString(1066, 35888, 11);
        }

        public static string LoadString1067() {
            return CachedStrings[1067] ?? DecodeString(1067, 35899, 7);
        }

        public static string LoadString1068() {
            return CachedStrings[1068] ?? DecodeString(1068, 35906, 7);
        }

        public static string LoadString1069() {
            // A length of 2 from 35913 ends at 35915, so entry 1070 starts directly after it.
            return CachedStrings[1069] ?? DecodeString(1069, 35913, 2);
        }

        public static string LoadString1070() {
            // Entry 1070 has length 1, one of the shortest ranges here, covering only offset
            // 35915; entry 1071 starts at 35916.
            return CachedStrings[1070] ?? DecodeString(1070, 35915, 1);
        }

        public static string LoadString1071() {
            // Length 20 from 35916 reaches 35936, where the one-unit entry 1072 begins.
            return CachedStrings[1071] ?? DecodeString(1071, 35916, 20);
        }

        public static string LoadString1072() {
            // Another length-1 range: 35936 alone, so entry 1073 starts at 35937.
            return CachedStrings[1072] ?? DecodeString(1072, 35936, 1);
        }

        public static string LoadString1073() {
            return CachedStrings[1073] ?? DecodeString(1073, 35937, 8);
        }

        public static string LoadString1074() {
            return CachedStrings[1074] ?? DecodeString(1074, 35945, 24);
        }

        public static string LoadString1075() {
            return CachedStrings[1075] ?? DecodeString(1075, 35969, 10);
        }

        public static string LoadString1076() {
            return CachedStrings[1076] ?? DecodeString(1076, 35979, 9);
        }

        public static string LoadString1077() {
            return CachedStrings[1077] ?? DecodeString(1077, 35988, 8);
        }

        public static string LoadString1078() {
            return CachedStrings[1078] ?? DecodeString(1078, 35996, 12);
        }

        public static string LoadString1079() {
            return CachedStrings[1079] ?? DecodeString(1079, 36008, 12);
        }

        public static string LoadString1080() {
            // Entries 1080, 1081 and 1082 all have length 15, so their offsets step evenly: 36020,
            // 36035, 36050, and the next entry starts at 36065.
            return CachedStrings[1080] ?? DecodeString(1080, 36020, 15);
        }

        public static string LoadString1081() {
            return CachedStrings[1081] ?? DecodeString(1081, 36035, 15);
        }

        public static string LoadString1082() {
            // Third of the three length-15 ranges; 36050 + 15 = 36065 for entry 1083.
            return CachedStrings[1082] ?? DecodeString(1082, 36050, 15);
        }

        public static string LoadString1083() {
            // Short range of 4 units, 36065 to 36069.
            return CachedStrings[1083] ?? DecodeString(1083, 36065, 4);
        }

        public static string LoadString1084() {
            return CachedStrings[1084] ?? DecodeString(1084, 36069, 9);
        }

        public static string LoadString1085() {
            return CachedStrings[1085] ?? DecodeString(1085, 36078, 18);
        }

        public static string LoadString1086() {
            // Length 26 from 36096 ends at 36122, the offset for entry 1087.
            return CachedStrings[1086] ?? DecodeString(1086, 36096, 26);
        }

        public static string LoadString1087() {
            return CachedStrings[1087] ?? DecodeString(1087, 36122, 13);
        }

        public static string LoadString1088() {
            return CachedStrings[1088] ?? DecodeString(1088, 36135, 11);
        }

        public static string LoadString1089() {
            return CachedStrings[1089] ?? DecodeString(1089, 36146, 19);
        }

        public static string LoadString1090() {
            return CachedStrings[1090] ?? DecodeString(1090, 36165, 19);
        }

        public static string LoadString1091() {
            return CachedStrings[1091] ?? DecodeString(1091, 36184, 15);
        }

        public static string LoadString1092() {
            return CachedStrings[1092] ?? DecodeString(1092, 36199, 17);
        }

        public static string LoadString1093() {
            return CachedStrings[1093] ?? DecodeString(1093, 36216, 16);
        }

        public static string LoadString1094() {
            return CachedStrings[1094] ?? DecodeString(1094, 36232, 5);
        }

        public static string LoadString1095() {
            return CachedStrings[1095] ?? DecodeString(1095, 36237, 15);
        }

        public static string LoadString1096() {
            return CachedStrings[1096] ?? DecodeString(1096, 36252, 20);
        }

        public static string LoadString1097() {
            return CachedStrings[1097] ?? DecodeString(1097, 36272, 8);
        }

        public static string LoadString1098() {
            // One of the longer ranges so far: 29 units from 36280 to 36309.
            return CachedStrings[1098] ?? DecodeString(1098, 36280, 29);
        }

        public static string LoadString1099() {
            return CachedStrings[1099] ?? DecodeString(1099, 36309, 8);
        }

        public static string LoadString1100() {
            return CachedStrings[1100] ?? DecodeString(1100, 36317, 7);
        }

        public static string LoadString1101() {
            // Entries 1101, 1102 and 1103 each take 2 units, giving offsets 36324, 36326 and
            // 36328; entry 1104 then starts at 36330.
            return CachedStrings[1101] ?? DecodeString(1101, 36324, 2);
        }

        public static string LoadString1102() {
            return CachedStrings[1102] ?? DecodeString(1102, 36326, 2);
        }

        public static string LoadString1103() {
            // Last of the three 2-unit ranges; 36328 + 2 = 36330.
            return CachedStrings[1103] ?? DecodeString(1103, 36328, 2);
        }

        public static string LoadString1104() {
            return CachedStrings[1104] ?? DecodeString(1104, 36330, 8);
        }

        public static string LoadString1105() {
            return CachedStrings[1105] ?? DecodeString(1105, 36338, 11);
        }

        public static string LoadString1106() {
            return CachedStrings[1106] ?? DecodeString(1106, 36349, 12);
        }

        public static string LoadString1107() {
            return CachedStrings[1107] ?? DecodeString(1107, 36361, 18);
        }

        public static string LoadString1108() {
            return CachedStrings[1108] ?? DecodeString(1108, 36379, 11);
        }

        public static string LoadString1109() {
            return CachedStrings[1109] ?? DecodeString(1109, 36390, 19);
        }

        public static string LoadString1110() {
            return CachedStrings[1110] ?? DecodeString(1110, 36409, 8);
        }

        public static string LoadString1111() {
            return CachedStrings[1111] ?? DecodeString(1111, 36417, 11);
        }

        public static string LoadString1112() {
            return CachedStrings[1112] ?? DecodeString(1112, 36428, 6);
        }

        public static string LoadString1113() {
            // Two-unit range 36434 to 36436, followed by entry 1114 at 36436.
            return CachedStrings[1113] ?? DecodeString(1113, 36434, 2);
        }

        public static string LoadString1114() {
            return CachedStrings[1114] ?? DecodeString(1114, 36436, 11);
        }

        public static string LoadString1115() {
            // Entries 1115 to 1117 each have length 14, so offsets rise by 14: 36447, 36461,
            // 36475, then 36489 for entry 1118.
            return CachedStrings[1115] ?? DecodeString(1115, 36447, 14);
        }

        public static string LoadString1116() {
            return CachedStrings[1116] ?? DecodeString(1116, 36461, 14);
        }

        public static string LoadString1117() {
            // 36475 + 14 = 36489, the start of the 22-unit range of entry 1118.
            return CachedStrings[1117] ?? DecodeString(1117, 36475, 14);
        }

        public static string LoadString1118() {
            return CachedStrings[1118] ?? DecodeString(1118, 36489, 22);
        }

        public static string LoadString1119() {
            return CachedStrings[1119] ?? DecodeString(1119, 36511, 7);
        }

        public static string LoadString1120() {
            return CachedStrings[1120] ?? DecodeString(1120, 36518, 4);
        }

        public static string LoadString1121() {
            // Entries 1121 to 1126 are all short, between 2 and 5 units, so their offsets climb
            // slowly from 36522 to 36543.
            return CachedStrings[1121] ?? DecodeString(1121, 36522, 2);
        }

        public static string LoadString1122() {
            return CachedStrings[1122] ?? DecodeString(1122, 36524, 5);
        }

        public static string LoadString1123() {
            return CachedStrings[1123] ?? DecodeString(1123, 36529, 4);
        }

        public static string LoadString1124() {
            return CachedStrings[1124] ?? DecodeString(1124, 36533, 5);
        }

        public static string LoadString1125() {
            return CachedStrings[1125] ?? DecodeString(1125, 36538, 5);
        }

        public static string LoadString1126() {
            // Length 3 from 36543 ends at 36546, where entry 1127 starts.
            return CachedStrings[1126] ?? DecodeString(1126, 36543, 3);
        }

        public static string LoadString1127() {
            return CachedStrings[1127] ?? DecodeString(1127, 36546, 8);
        }

        public static string LoadString1128() {
            return CachedStrings[1128] ?? DecodeString(1128, 36554, 9);
        }

        public static string LoadString1129() {
            return CachedStrings[1129] ?? DecodeString(1129, 36563, 8);
        }

        public static string LoadString1130() {
            return CachedStrings[1130] ?? DecodeString(1130, 36571, 4);
        }

        public static string LoadString1131() {
            // Entries 1131, 1132 and 1133 each take 2 units: 36575, 36577, 36579, then 36581 for
            // entry 1134.
            return CachedStrings[1131] ?? DecodeString(1131, 36575, 2);
        }

        public static string LoadString1132() {
            return CachedStrings[1132] ?? DecodeString(1132, 36577, 2);
        }

        public static string LoadString1133() {
            return CachedStrings[1133] ?? DecodeString(1133, 36579, 2);
        }

        public static string LoadString1134() {
            return CachedStrings[1134] ?? DecodeString(1134, 36581, 14);
        }

        public static string LoadString1135() {
            // Entry 1135 jumps to a length of 49, from 36595 to 36644; lengths vary widely, so
            // each offset has to be derived from the preceding entry, not from a fixed stride.
            return CachedStrings[1135] ?? DecodeString(1135, 36595, 49);
        }

        public static string LoadString1136() {
            return CachedStrings[1136] ?? DecodeString(1136, 36644, 34);
        }

        public static string LoadString1137() {
            return CachedStrings[1137] ?? DecodeString(1137, 36678, 8);
        }

        public static string LoadString1138() {
            return CachedStrings[1138] ?? DecodeString(1138, 36686, 37);
        }

        public static string LoadString1139() {
            // Length 78 from 36723 ends at 36801, the start of entry 1140.
            return CachedStrings[1139] ?? DecodeString(1139, 36723, 78);
        }

        public static string LoadString1140() {
            // Entry 1140 is one of the longest ranges here: 123 units, 36801 to 36924.
            return CachedStrings[1140] ?? DecodeString(1140, 36801, 123);
        }

        public static string LoadString1141() {
            return CachedStrings[1141] ?? DecodeString(1141, 36924, 64);
        }

        public static string LoadString1142() {
            return CachedStrings[1142] ?? DecodeString(1142, 36988, 68);
        }

        public static string LoadString1143() {
            // 126 units from 37056 end at 37182, where entry 1144 begins.
            return CachedStrings[1143] ?? DecodeString(1143, 37056, 126);
        }

        public static string LoadString1144() {
            return CachedStrings[1144] ?? DecodeString(1144, 37182, 36);
        }

        public static string LoadString1145() {
            return CachedStrings[1145] ?? DecodeString(1145, 37218, 27);
        }

        public static string LoadString1146() {
            return CachedStrings[1146] ?? DecodeString(1146, 37245, 34);
        }

        public static string LoadString1147() {
            return CachedStrings[1147] ?? DecodeString(1147, 37279, 29);
        }

        public static string LoadString1148() {
            return CachedStrings[1148] ?? DecodeString(1148, 37308, 26);
        }

        public static string LoadString1149() {
            return CachedStrings[1149] ?? DecodeString(1149, 37334, 24);
        }

        public static string LoadString1150() {
            return CachedStrings[1150] ?? DecodeString(1150, 37358, 7);
        }

        public static string LoadString1151() {
            return CachedStrings[1151] ?? DecodeString(1151, 37365, 13);
        }

        public static string LoadString1152() {
            // Two-unit range 37378 to 37380; entry 1153 resumes at 37380 with length 27.
            return CachedStrings[1152] ?? DecodeString(1152, 37378, 2);
        }

        public static string LoadString1153() {
            return CachedStrings[1153] ?? DecodeString(1153, 37380, 27);
        }

        public static string LoadString1154() {
            // Entries 1153 and 1154 both use length 27: 37380 + 27 = 37407, and 37407 + 27 = 37434
            // for entry 1155.
            return CachedStrings[1154] ?? DecodeString(1154, 37407, 27);
        }

        public static string LoadString1155() {
            return CachedStrings[1155] ?? DecodeString(1155, 37434, 37);
        }

        public static string LoadString1156() {
            return CachedStrings[1156] ?? DecodeString(1156, 37471, 18);
        }

        public static string LoadString1157() {
            return CachedStrings[1157] ?? DecodeString(1157, 37489, 19);
        }

        public static string LoadString1158() {
            return CachedStrings[1158] ?? DecodeString(1158, 37508, 26);
        }

        public static string LoadString1159() {
            return CachedStrings[1159] ?? DecodeString(1159, 37534, 18);
        }

        public static string LoadString1160() {
            return CachedStrings[1160] ?? DecodeString(1160, 37552, 13);
        }

        public static string LoadString1161() {
            return CachedStrings[1161] ?? DecodeString(1161, 37565, 2);
        }

        public static string LoadString1162() {
            return CachedStrings[1162] ?? DecodeString(1162, 37567, 5);
        }

        public static string LoadString1163() {
            return CachedStrings[1163] ?? DecodeString(1163, 37572, 12);
        }

        public static string LoadString1164() {
            return CachedStrings[1164] ?? DecodeString(1164, 37584, 7);
        }

        public static string LoadString1165() {
            return CachedStrings[1165] ?? DecodeString(1165, 37591, 2);
        }

        public static string LoadString1166() {
            return CachedStrings[1166] ?? DecodeString(1166, 37593, 12);
        }

        public static string LoadString1167() {
            return CachedStrings[1167] ?? DecodeString(1167, 37605, 19);
        }

        public static string LoadString1168() {
            // Length 56 from 37624 ends at 37680, the start of the longer entry 1169.
            return CachedStrings[1168] ?? DecodeString(1168, 37624, 56);
        }

        public static string LoadString1169() {
            // 111 units from 37680 to 37791; entry 1170 starts at 37791.
            return CachedStrings[1169] ?? DecodeString(1169, 37680, 111);
        }

        public static string LoadString1170() {
            return CachedStrings[1170] ?? DecodeString(1170, 37791, 20);
        }

        public static string LoadString1171() {
            return CachedStrings[1171] ?? DecodeString(1171, 37811, 18);
        }

        public static string LoadString1172() {
            // Length 52 from 37829 ends at 37881, where the 3-unit entry 1173 begins.
            return CachedStrings[1172] ?? DecodeString(1172, 37829, 52);
        }

        public static string LoadString1173() {
            return CachedStrings[1173] ?? DecodeString(1173, 37881, 3);
        }

        public static string LoadString1174() {
            return CachedStrings[1174] ?? DecodeString(1174, 37884, 9);
        }

        public static string LoadString1175() {
            return CachedStrings[1175] ?? DecodeString(1175, 37893, 2);
        }

        public static string LoadString1176() {
            return CachedStrings[1176] ?? DecodeString(1176, 37895, 4);
        }

        public static string LoadString1177() {
            return CachedStrings[1177] ?? DecodeString(1177, 37899, 10);
        }

        public static string LoadString1178() {
            return CachedStrings[1178] ?? DecodeString(1178, 37909, 11);
        }

        public static string LoadString1179() {
            return CachedStrings[1179] ?? DecodeString(1179, 37920, 9);
        }

        public static string LoadString1180() {
            return CachedStrings[1180] ?? DecodeString(1180, 37929, 10);
        }

        public static string LoadString1181() {
            return CachedStrings[1181] ?? DecodeString(1181, 37939, 9);
        }

        public static string LoadString1182() {
            return CachedStrings[1182] ?? DecodeString(1182, 37948, 3);
        }

        public static string LoadString1183() {
            return CachedStrings[1183] ?? DecodeString(1183, 37951, 5);
        }

        public static string LoadString1184() {
            return CachedStrings[1184] ?? DecodeString(1184, 37956, 4);
        }

        public static string LoadString1185() {
            return CachedStrings[1185] ?? DecodeString(1185, 37960, 6);
        }

        public static string LoadString1186() {
            // Two units from 37966 to 37968, then entry 1187 at 37968.
            return CachedStrings[1186] ?? DecodeString(1186, 37966, 2);
        }

        public static string LoadString1187() {
            return CachedStrings[1187] ?? DecodeString(1187, 37968, 15);
        }

        public static string LoadString1188() {
            return CachedStrings[1188] ?? DecodeString(1188, 37983, 19);
        }

        public static string LoadString1189() {
            return CachedStrings[1189] ?? DecodeString(1189, 38002, 31);
        }

        public static string LoadString1190() {
            return CachedStrings[1190] ?? DecodeString(1190, 38033, 35);
        }

        public static string LoadString1191() {
            // Two-unit range 38068 to 38070, between the 35-unit entry 1190 and the 8-unit entry
            // 1192.
            return CachedStrings[1191] ?? DecodeString(1191, 38068, 2);
        }

        public static string LoadString1192() {
            return CachedStrings[1192] ?? DecodeString(1192, 38070, 8);
        }

        public static string LoadString1193() {
            return CachedStrings[1193] ?? DecodeString(1193, 38078, 22);
        }

        public static string LoadString1194() {
            return CachedStrings[1194] ?? DecodeString(1194, 38100, 29);
        }

        public static string LoadString1195() {
            return CachedStrings[1195] ?? DecodeString(1195, 38129, 21);
        }

        public static string LoadString1196() {
            return CachedStrings[1196] ?? DecodeString(1196, 38150, 28);
        }

        public static string LoadString1197() {
            return CachedStrings[1197] ?? DecodeString(1197, 38178, 24);
        }

        public static string LoadString1198() {
            return CachedStrings[1198] ?? DecodeString(1198, 38202, 31);
        }

        public static string LoadString1199() {
            return CachedStrings[1199] ?? DecodeString(1199, 38233, 27);
        }

        public static string LoadString1200() {
            return CachedStrings[1200] ?? DecodeString(1200, 38260, 21);
        }

        public static string LoadString1201() {
            return CachedStrings[1201] ?? DecodeString(1201, 38281, 29);
        }

        public static string LoadString1202() {
            return CachedStrings[1202] ?? DecodeString(1202, 38310, 24);
        }

        public static string LoadString1203() {
            return CachedStrings[1203] ?? DecodeString(1203, 38334, 31);
        }

        public static string LoadString1204() {
            // Entry 1204 spans 63 units, 38365 to 38428.
            return CachedStrings[1204] ?? DecodeString(1204, 38365, 63);
        }

        public static string LoadString1205() {
            return CachedStrings[1205] ?? DecodeString(1205, 38428, 8);
        }

        public static string LoadString1206() {
            return CachedStrings[1206] ?? DecodeString(1206, 38436, 39);
        }

        public static string LoadString1207() {
            return CachedStrings[1207] ?? DecodeString(1207, 38475, 23);
        }

        public static string LoadString1208() {
            return CachedStrings[1208] ?? DecodeString(1208, 38498, 9);
        }

        public static string LoadString1209() {
            return CachedStrings[1209] ?? DecodeString(1209, 38507, 12);
        }

        public static string LoadString1210() {
            return CachedStrings[1210] ?? DecodeString(1210, 38519, 23);
        }

        public static string LoadString1211() {
            return CachedStrings[1211] ?? DecodeString(1211, 38542, 28);
        }

        public static string LoadString1212() {
            return CachedStrings[1212] ?? DecodeString(1212, 38570, 6);
        }

        public static string LoadString1213() {
            return CachedStrings[1213] ?? DecodeString(1213, 38576, 19);
        }

        public static string LoadString1214() {
            return CachedStrings[1214] ?? DecodeString(1214, 38595, 33);
        }

        public static string LoadString1215() {
            return CachedStrings[1215] ?? DecodeString(1215, 38628, 38);
        }

        public static string LoadString1216() {
            // Length 54 from 38666 ends at 38720, where entry 1217 starts.
            return CachedStrings[1216] ?? DecodeString(1216, 38666, 54);
        }

        public static string LoadString1217() {
            return CachedStrings[1217] ?? DecodeString(1217, 38720, 46);
        }

        public static string LoadString1218() {
            return CachedStrings[1218] ?? DecodeString(1218, 38766, 8);
        }

        public static string LoadString1219() {
            return CachedStrings[1219] ?? DecodeString(1219, 38774, 22);
        }

        public static string LoadString1220() {
            return CachedStrings[1220] ?? DecodeString(1220, 38796, 15);
        }

        public static string LoadString1221() {
            return CachedStrings[1221] ?? DecodeString(1221, 38811, 16);
        }

        public static string LoadString1222() {
            return CachedStrings[1222] ?? DecodeString(1222, 38827, 8);
        }

        public static string LoadString1223() {
            return CachedStrings[1223] ?? DecodeString(1223, 38835, 13);
        }

        public static string LoadString1224() {
            return CachedStrings[1224] ?? DecodeString(1224, 38848, 16);
        }

        public static string LoadString1225() {
            return CachedStrings[1225] ?? DecodeString(1225, 38864, 23);
        }

        public static string LoadString1226() {
            return CachedStrings[1226] ?? DecodeString(1226, 38887, 29);
        }

        public static string LoadString1227() {
            return CachedStrings[1227] ?? DecodeString(1227, 38916, 16);
        }

        public static string LoadString1228() {
            return CachedStrings[1228] ?? DecodeString(1228, 38932, 20);
        }

        public static string LoadString1229() {
            return CachedStrings[1229] ?? DecodeString(1229, 38952, 3);
        }

        public static string LoadString1230() {
            return CachedStrings[1230] ?? DecodeString(1230, 38955, 13);
        }

        public static string LoadString1231() {
            return CachedStrings[1231] ?? DecodeString(1231, 38968, 14);
        }

        public static string LoadString1232() {
            return CachedStrings[1232] ?? DecodeString(1232, 38982, 6);
        }

        public static string LoadString1233() {
            return CachedStrings[1233] ?? DecodeString(1233, 38988, 5);
        }

        public static string LoadString1234() {
            // Three units, 38993 to 38996, leading into the single-unit entry 1235.
            return CachedStrings[1234] ?? DecodeString(1234, 38993, 3);
        }

        public static string LoadString1235() {
            // Length 1 covers only offset 38996; entry 1236 starts at 38997.
            return CachedStrings[1235] ?? DecodeString(1235, 38996, 1);
        }

        public static string LoadString1236() {
            // 44 units from 38997 end at 39041, the start of entry 1237.
            return CachedStrings[1236] ?? DecodeString(1236, 38997, 44);
        }

        public static string LoadString1237() {
            return CachedStrings[1237] ?? DecodeString(1237, 39041, 19);
        }

        public static string LoadString1238() {
            return CachedStrings[1238] ?? DecodeString(1238, 39060, 22);
        }

        public static string LoadString1239() {
            return CachedStrings[1239] ?? DecodeString(1239, 39082, 16);
        }

        public static string LoadString1240() {
            return CachedStrings[1240] ?? DecodeString(1240, 39098, 18);
        }

        public static string LoadString1241() {
            return CachedStrings[1241] ?? DecodeString(1241, 39116, 4);
        }

        public static string LoadString1242() {
            return CachedStrings[1242] ?? DecodeString(1242, 39120, 15);
        }

        public static string LoadString1243() {
            // Length 59 from 39135 reaches 39194.
            return CachedStrings[1243] ?? DecodeString(1243, 39135, 59);
        }

        public static string LoadString1244() {
            return CachedStrings[1244] ?? DecodeString(1244, 39194, 19);
        }

        public static string LoadString1245() {
            // 72 units from 39213 end at 39285, where entry 1246 begins.
            return CachedStrings[1245] ?? DecodeString(1245, 39213, 72);
        }

        public static string LoadString1246() {
            return CachedStrings[1246] ?? DecodeString(1246, 39285, 21);
        }

        public static string LoadString1247() {
            return CachedStrings[1247] ?? DecodeString(1247, 39306, 22);
        }

        public static string LoadString1248() {
            return CachedStrings[1248] ?? DecodeString(1248, 39328, 4);
        }

        public static string LoadString1249() {
            return CachedStrings[1249] ?? DecodeString(1249, 39332, 14);
        }

        public static string LoadString1250() {
            return CachedStrings[1250] ?? DecodeString(1250, 39346, 19);
        }

        public static string LoadString1251() {
            return CachedStrings[1251] ?? DecodeString(1251, 39365, 21);
        }

        public static string LoadString1252() {
            return CachedStrings[1252] ?? DecodeString(1252, 39386, 11);
        }

        public static string LoadString1253() {
            return CachedStrings[1253] ?? DecodeString(1253, 39397, 6);
        }

        public static string LoadString1254() {
            return CachedStrings[1254] ?? DecodeString(1254, 39403, 12);
        }

        public static string LoadString1255() {
            return CachedStrings[1255] ?? DecodeString(1255, 39415, 44);
        }

        public static string LoadString1256() {
            // Entries 1255 to 1257 use lengths 44, 70 and 54, moving the offset from 39415 through
            // 39459 and 39529 to 39583.
            return CachedStrings[1256] ?? DecodeString(1256, 39459, 70);
        }

        public static string LoadString1257() {
            return CachedStrings[1257] ?? DecodeString(1257, 39529, 54);
        }

        public static string LoadString1258() {
            return CachedStrings[1258] ?? DecodeString(1258, 39583, 18);
        }

        public static string LoadString1259() {
            return CachedStrings[1259] ?? DecodeString(1259, 39601, 17);
        }

        public static string LoadString1260() {
            return CachedStrings[1260] ?? DecodeString(1260, 39618, 34);
        }

        public static string LoadString1261() {
            // Length 68 from 39652 ends at 39720.
            return CachedStrings[1261] ?? DecodeString(1261, 39652, 68);
        }

        public static string LoadString1262() {
            return CachedStrings[1262] ?? DecodeString(1262, 39720, 4);
        }

        public static string LoadString1263() {
            return CachedStrings[1263] ?? DecodeString(1263, 39724, 14);
        }

        public static string LoadString1264() {
            return CachedStrings[1264] ?? DecodeString(1264, 39738, 24);
        }

        public static string LoadString1265() {
            return CachedStrings[1265] ?? DecodeString(1265, 39762, 38);
        }

        public static string LoadString1266() {
            // Entry 1266 covers 126 units, 39800 to 39926, matching the length of entry 1143.
            return CachedStrings[1266] ?? DecodeString(1266, 39800, 126);
        }

        public static string LoadString1267() {
            return CachedStrings[1267] ?? DecodeString(1267, 39926, 5);
        }

        public static string LoadString1268() {
            return CachedStrings[1268] ?? DecodeString(1268, 39931, 3);
        }

        public static string LoadString1269() {
            return CachedStrings[1269] ?? DecodeString(1269, 39934, 46);
        }

        public static string LoadString1270() {
            // Entries 1270, 1271 and 1272 each have length 25: offsets 39980, 40005, 40030, then
            // 40055 for entry 1273.
            return CachedStrings[1270] ?? DecodeString(1270, 39980, 25);
        }

        public static string LoadString1271() {
            return CachedStrings[1271] ?? DecodeString(1271, 40005, 25);
        }

        public static string LoadString1272() {
            // 40030 + 25 = 40055, the start of entry 1273.
            return CachedStrings[1272] ?? DecodeString(1272, 40030, 25);
        }

        public static string LoadString1273() {
            return CachedStrings[1273] ?? DecodeString(1273, 40055, 28);
        }

        public static string LoadString1274() {
            return CachedStrings[1274] ?? DecodeString(1274, 40083, 43);
        }

        public static string LoadString1275() {
            // Length 74 from 40126 ends at 40200.
            return CachedStrings[1275] ?? DecodeString(1275, 40126, 74);
        }

        public static string LoadString1276() {
            return CachedStrings[1276] ?? DecodeString(1276, 40200, 56);
        }

        public static string LoadString1277() {
            return CachedStrings[1277] ?? DecodeString(1277, 40256, 44);
        }

        public static string LoadString1278() {
            return CachedStrings[1278] ?? DecodeString(1278, 40300, 8);
        }

        public static string LoadString1279() {
            return CachedStrings[1279] ?? DecodeString(1279, 40308, 23);
        }

        public static string LoadString1280() {
            return CachedStrings[1280] ?? DecodeString(1280, 40331, 16);
        }

        public static string LoadString1281() {
            return CachedStrings[1281] ?? DecodeString(1281, 40347, 7);
        }

        public static string LoadString1282() {
            return CachedStrings[1282] ?? DecodeString(1282, 40354, 15);
        }

        public static string LoadString1283() {
            return CachedStrings[1283] ?? DecodeString(1283, 40369, 16);
        }

        public static string LoadString1284() {
            return CachedStrings[1284] ?? DecodeString(1284, 40385, 24);
        }

        public static string LoadString1285() {
            return CachedStrings[1285] ?? DecodeString(1285, 40409, 5);
        }

        public static string LoadString1286() {
            // Two units, 40414 to 40416, then the 38-unit entry 1287 ends at 40454.
            return CachedStrings[1286] ?? DecodeString(1286, 40414, 2);
        }

        public static string LoadString1287() {
            return CachedStrings[1287] ?? DecodeString(1287, 40416, 38);
        }

        public static string LoadString1288() {
            // Entries 1288 to 1292 form the longest block here, with lengths 150, 151, 154, 149
            // and 150. Together they cover 754 units, from 40454 to 41208.
            return CachedStrings[1288] ?? DecodeString(1288, 40454, 150);
        }

        public static string LoadString1289() {
            // 40454 + 150 = 40604; this range then runs 151 units to 40755.
            return CachedStrings[1289] ?? DecodeString(1289, 40604, 151);
        }

        public static string LoadString1290() {
            // Entry 1290 has the largest length in this table, 154, covering 40755 to 40909.
            return CachedStrings[1290] ?? DecodeString(1290, 40755, 154);
        }

        public static string LoadString1291() {
            // 40755 + 154 = 40909; 149 units from there end at 41058.
            return CachedStrings[1291] ?? DecodeString(1291, 40909, 149);
        }

        public static string LoadString1292() {
            // Last of the long block: 41058 + 150 = 41208, where entry 1293 starts.
            return CachedStrings[1292] ?? DecodeString(1292, 41058, 150);
        }

        public static string LoadString1293() {
            return CachedStrings[1293] ?? DecodeString(1293, 41208, 18);
        }

        public static string LoadString1294() {
            // Single-unit range at 41226; entry 1295 starts at 41227.
            return CachedStrings[1294] ?? DecodeString(1294, 41226, 1);
        }

        public static string LoadString1295() {
            return CachedStrings[1295] ?? DecodeString(1295, 41227, 6);
        }

        public static string LoadString1296() {
            return CachedStrings[1296] ?? DecodeString(1296, 41233, 17);
        }

        public static string LoadString1297() {
            return CachedStrings[1297] ?? DecodeString(1297, 41250, 14);
        }

        public static string LoadString1298() {
            return CachedStrings[1298] ?? DecodeString(1298, 41264, 13);
        }

        public static string LoadString1299() {
            return CachedStrings[1299] ?? DecodeString(1299, 41277, 37);
        }

        public static string LoadString1300() {
            return CachedStrings[1300] ?? DecodeString(1300, 41314, 10);
        }

        public static string LoadString1301() {
            return CachedStrings[1301] ?? DecodeString(1301, 41324, 3);
        }

        public static string LoadString1302() {
            return CachedStrings[1302] ?? DecodeString(1302, 41327, 12);
        }

        public static string LoadString1303() {
            return CachedStrings[1303] ?? DecodeString(1303, 41339, 11);
        }

        public static string LoadString1304() {
            return CachedStrings[1304] ?? DecodeString(1304, 41350, 4);
        }

        public static string LoadString1305() {
            return CachedStrings[1305] ?? DecodeString(1305, 41354, 7);
        }

        public static string LoadString1306() {
            return CachedStrings[1306] ?? DecodeString(1306, 41361, 6);
        }

        public static string LoadString1307() {
            return CachedStrings[1307] ?? DecodeString(1307, 41367, 6);
        }

        public static string LoadString1308() {
            // Entries 1308 and 1309 both take 22 units: 41373, 41395, then 41417 for entry 1310.
            return CachedStrings[1308] ?? DecodeString(1308, 41373, 22);
        }

        public static string LoadString1309() {
            return CachedStrings[1309] ?? DecodeString(1309, 41395, 22);
        }

        public static string LoadString1310() {
            return CachedStrings[1310] ?? DecodeString(1310, 41417, 3);
        }

        public static string LoadString1311() {
            return CachedStrings[1311] ?? DecodeString(1311, 41420, 39);
        }

        public static string LoadString1312() {
            // Entries 1311 to 1314 have lengths 39, 56, 51 and 41, running from 41420 to 41607.
            return CachedStrings[1312] ?? DecodeString(1312, 41459, 56);
        }

        public static string LoadString1313() {
            return CachedStrings[1313] ?? DecodeString(1313, 41515, 51);
        }

        public static string LoadString1314() {
            return CachedStrings[1314] ?? DecodeString(1314, 41566, 41);
        }

        public static string LoadString1315() {
            return CachedStrings[1315] ?? DecodeString(1315, 41607, 24);
        }

        public static string LoadString1316() {
            return CachedStrings[1316] ?? DecodeString(1316, 41631, 25);
        }

        public static string LoadString1317() {
            return CachedStrings[1317] ?? DecodeString(1317, 41656, 29);
        }

        public static string LoadString1318() {
            // Length 64 from 41685 ends at 41749.
            return CachedStrings[1318] ?? DecodeString(1318, 41685, 64);
        }

        public static string LoadString1319() {
            return CachedStrings[1319] ?? DecodeString(1319, 41749, 32);
        }

        public static string LoadString1320() {
            return CachedStrings[1320] ?? DecodeString(1320, 41781, 22);
        }

        public static string LoadString1321() {
            return CachedStrings[1321] ?? DecodeString(1321, 41803, 26);
        }

        public static string LoadString1322() {
            return CachedStrings[1322] ?? DecodeString(1322, 41829, 25);
        }

        public static string LoadString1323() {
            return CachedStrings[1323] ?? DecodeString(1323, 41854, 4);
        }

        public static string LoadString1324() {
            // 53 units from 41858 end at 41911; entry 1325 adds 55 more to reach 41966.
            return CachedStrings[1324] ?? DecodeString(1324, 41858, 53);
        }

        public static string LoadString1325() {
            return CachedStrings[1325] ?? DecodeString(1325, 41911, 55);
        }

        public static string LoadString1326() {
            return CachedStrings[1326] ?? DecodeString(1326, 41966, 23);
        }

        public static string LoadString1327() {
            return CachedStrings[1327] ?? DecodeString(1327, 41989, 15);
        }

        public static string LoadString1328() {
            return CachedStrings[1328] ?? DecodeString(1328, 42004, 18);
        }

        public static string LoadString1329() {
            return CachedStrings[1329] ?? DecodeString(1329, 42022, 25);
        }

        public static string LoadString1330() {
            return CachedStrings[1330] ?? DecodeString(1330, 42047, 24);
        }

        public static string LoadString1331() {
            return CachedStrings[1331] ?? DecodeString(1331, 42071, 32);
        }

        public static string LoadString1332() {
            return CachedStrings[1332] ?? DecodeString(1332, 42103, 18);
        }

        public static string LoadString1333() {
            return CachedStrings[1333] ?? DecodeString(1333, 42121, 8);
        }

        public static string LoadString1334() {
            return CachedStrings[1334] ?? DecodeString(1334, 42129, 31);
        }

        public static string LoadString1335() {
            return CachedStrings[1335] ?? DecodeString(1335, 42160, 32);
        }

        public static string LoadString1336() {
            return CachedStrings[1336] ?? DecodeString(1336, 42192, 34);
        }

        public static string LoadString1337() {
            return CachedStrings[1337] ?? DecodeString(1337, 42226, 12);
        }

        public static string LoadString1338() {
            return CachedStrings[1338] ?? DecodeString(1338, 42238, 6);
        }

        public static string LoadString1339() {
            // Length 53 from 42244 ends at 42297.
            return CachedStrings[1339] ?? DecodeString(1339, 42244, 53);
        }

        public static string LoadString1340() {
            return CachedStrings[1340] ?? DecodeString(1340, 42297, 19);
        }

        public static string LoadString1341() {
            return CachedStrings[1341] ?? DecodeString(1341, 42316, 28);
        }

        public static string LoadString1342() {
            // Entries 1342 and 1343 each take 16 units: 42344, 42360, then 42376 for entry 1344.
            return CachedStrings[1342] ?? DecodeString(1342, 42344, 16);
        }

        public static string LoadString1343() {
            return CachedStrings[1343] ?? DecodeString(1343, 42360, 16);
        }

        public static string LoadString1344() {
            return CachedStrings[1344] ?? DecodeString(1344, 42376, 37);
        }

        public static string LoadString1345() {
            return CachedStrings[1345] ?? DecodeString(1345, 42413, 4);
        }

        public static string LoadString1346() {
            return CachedStrings[1346] ?? DecodeString(1346, 42417, 20);
        }

        public static string LoadString1347() {
            return CachedStrings[1347] ?? DecodeString(1347, 42437, 15);
        }

        public static string LoadString1348() {
            // Entries 1348 and 1349 both use length 12: 42452, 42464, and then 42476 for entry
            // 1350.
            return CachedStrings[1348] ?? DecodeString(1348, 42452, 12);
        }

        public static string LoadString1349() {
            return CachedStrings[1349] ?? DecodeString(1349, 42464, 12);
        }

        public static string LoadString1350() {
            return CachedStrings[1350] ?? DecodeString(1350, 42476, 44);
        }

        public static string LoadString1351() {
            return CachedStrings[1351] ?? DecodeString(1351, 42520, 14);
        }

        public static string LoadString1352() {
            return CachedStrings[1352] ?? DecodeString(1352, 42534, 12);
        }

        public static string LoadString1353() {
            return CachedStrings[1353] ?? DecodeString(1353, 42546, 39);
        }

        public static string LoadString1354() {
            // Two 12-unit ranges, 42585 and 42597, followed by two 10-unit ranges at 42609 and
            // 42619; entry 1358 then starts at 42629.
            return CachedStrings[1354] ?? DecodeString(1354, 42585, 12);
        }

        public static string LoadString1355() {
            return CachedStrings[1355] ?? DecodeString(1355, 42597, 12);
        }

        public static string LoadString1356() {
            return CachedStrings[1356] ?? DecodeString(1356, 42609, 10);
        }

        public static string LoadString1357() {
            return CachedStrings[1357] ?? DecodeString(1357, 42619, 10);
        }

        public static string LoadString1358() {
            return CachedStrings[1358] ?? DecodeString(1358, 42629, 18);
        }

        public static string LoadString1359() {
            return CachedStrings[1359] ?? DecodeString(1359, 42647, 15);
        }

        public static string LoadString1360() {
            return CachedStrings[1360] ?? DecodeString(1360, 42662, 16);
        }

        public static string LoadString1361() {
            return CachedStrings[1361] ?? DecodeString(1361, 42678, 11);
        }

        public static string LoadString1362() {
            return CachedStrings[1362] ?? DecodeString(1362, 42689, 4);
        }

        public static string LoadString1363() {
            return CachedStrings[1363] ?? DecodeString(1363, 42693, 7);
        }

        public static string LoadString1364() {
            return CachedStrings[1364] ?? DecodeString(1364, 42700, 7);
        }

        public static string LoadString1365() {
            return CachedStrings[1365] ?? DecodeString(1365, 42707, 6);
        }

        public static string LoadString1366() {
            return CachedStrings[1366] ?? DecodeString(1366, 42713, 17);
        }

        public static string LoadString1367() {
            return CachedStrings[1367] ?? DecodeString(1367, 42730, 44);
        }

        public static string LoadString1368() {
            return CachedStrings[1368] ?? DecodeString(1368, 42774, 16);
        }

        public static string LoadString1369() {
            // Entries 1369 and 1370 take 18 units each, 42790 and 42808; entries 1371 and 1372
            // take 17 each, 42826 and 42843; entry 1373 then starts at 42860.
            return CachedStrings[1369] ?? DecodeString(1369, 42790, 18);
        }

        public static string LoadString1370() {
            return CachedStrings[1370] ?? DecodeString(1370, 42808, 18);
        }

        public static string LoadString1371() {
            return CachedStrings[1371] ?? DecodeString(1371, 42826, 17);
        }

        public static string LoadString1372() {
            return CachedStrings[1372] ?? DecodeString(1372, 42843, 17);
        }

        public static string LoadString1373() {
            return CachedStrings[1373] ?? DecodeString(1373, 42860, 10);
        }

        public static string LoadString1374() {
            return CachedStrings[1374] ?? DecodeString(1374, 42870, 24);
        }

        public static string LoadString1375() {
            return CachedStrings[1375] ?? DecodeString(1375, 42894, 22);
        }

        public static string LoadString1376() {
            return CachedStrings[1376] ?? DecodeString(1376, 42916, 28);
        }

        public static string LoadString1377() {
            return CachedStrings[1377] ?? DecodeString(1377, 42944, 9);
        }

        public static string LoadString1378() {
            return CachedStrings[1378] ?? DecodeString(1378, 42953, 16);
        }

        public static string LoadString1379() {
            return CachedStrings[1379] ?? DecodeString(1379, 42969, 12);
        }

        public static string LoadString1380() {
            return CachedStrings[1380] ?? DecodeString(1380, 42981, 13);
        }

        public static string LoadString1381() {
            return CachedStrings[1381] ?? DecodeString(1381, 42994, 12);
        }

        public static string LoadString1382() {
            return CachedStrings[1382] ?? DecodeString(1382, 43006, 8);
        }

        public static string LoadString1383() {
            return CachedStrings[1383] ?? DecodeString(1383, 43014, 16);
        }

        public static string LoadString1384() {
            return CachedStrings[1384] ?? DecodeString(1384, 43030, 9);
        }

        public static string LoadString1385() {
            return CachedStrings[1385] ?? DecodeString(1385, 43039, 15);
        }

        public static string LoadString1386() {
            return CachedStrings[1386] ?? DecodeString(1386, 43054, 8);
        }

        public static string LoadString1387() {
            return CachedStrings[1387] ?? DecodeString(1387, 43062, 12);
        }

        public static string LoadString1388() {
            return CachedStrings[1388] ?? DecodeString(1388, 43074, 10);
        }

        public static string LoadString1389() {
            return CachedStrings[1389] ?? DecodeString(1389, 43084, 22);
        }

        public static string LoadString1390() {
            return CachedStrings[1390] ?? DecodeString(1390, 43106, 28);
        }

        public static string LoadString1391() {
            return CachedStrings[1391] ?? DecodeString(1391, 43134, 9);
        }

        public static string LoadString1392() {
            // 43143 + 13 = 43156, the start of entry 1393.
            return CachedStrings[1392] ?? DecodeString(1392, 43143, 13);
        }

        public static string LoadString1393() {
            // 43156 + 10 = 43166, which is where the final entry starts.
            return CachedStrings[1393] ?? DecodeString(1393, 43156, 10);
        }

        /// <summary>
        /// Entry 1394 closes the run: 21 units from 43166 end at 43187. Adding an entry after it
        /// keeps the pattern if it starts at 43187. Lengthening any earlier entry means shifting
        /// the offset of every later one by the same amount.
        /// </summary>
        public static string LoadString1394() {
            // As with every accessor here, a non-null CachedStrings[1394] skips DecodeString
            // entirely; only a null slot leads to decoding 21 units from offset 43166.
            return CachedStrings[1394] ?? DecodeString(1394, 43166, 21);
        }
    }
}
