/*
 * Each GetStringNNNN returns CachedStrings[NNNN] when that slot is non-null, and otherwise returns
 * bkm's result for three arguments: the same index and two numbers. Through ??, bkm runs only when
 * the slot reads null, and it runs again on every such call, since these getters never write to
 * CachedStrings themselves. An empty string is non-null, so it comes straight from the cache. Each
 * call's second argument equals the previous call's second plus third arguments, forming one chain
 * from 84654 to 87111 across the 91 getters 3069 to 3159.
 */
using UnityEngine;
namespace Localization;

internal partial class StringTable
{
	/// <summary>
	/// This is the first link of the chain: 84654 + 15 = 84669, which is exactly the second
	/// argument passed by GetString3070. Here, as in every getter in the file, the cache subscript
	/// and bkm's first argument are the same index, 3069.
	/// </summary>
	public static string GetString3069()
	{
		return StringTable.CachedStrings[3069] ?? StringTable.bkm(3069, 84654, 15);
	}

	public static string GetString3070()
	{
		return StringTable.CachedStrings[3070] ?? StringTable.bkm(3070, 84669, 24);
	}

	public static string GetString3071()
	{
		return StringTable.CachedStrings[3071] ?? StringTable.bkm(3071, 84693, 25);
	}

	public static string GetString3072()
	{
		// 84718 + 37 = 84755 becomes GetString3073's second argument. Changing this 37 without
		// shifting every later second argument would break the chain from here to the end.
		return StringTable.CachedStrings[3072] ?? StringTable.bkm(3072, 84718, 37);
	}

	public static string GetString3073()
	{
		return StringTable.CachedStrings[3073] ?? StringTable.bkm(3073, 84755, 47);
	}

	public static string GetString3074()
	{
		return StringTable.CachedStrings[3074] ?? StringTable.bkm(3074, 84802, 19);
	}

	public static string GetString3075()
	{
		return StringTable.CachedStrings[3075] ?? StringTable.bkm(3075, 84821, 16);
	}

	public static string GetString3076()
	{
		return StringTable.CachedStrings[3076] ?? StringTable.bkm(3076, 84837, 48);
	}

	public static string GetString3077()
	{
		return StringTable.CachedStrings[3077] ?? StringTable.bkm(3077, 84885, 22);
	}

	public static string GetString3078()
	{
		// With a third argument of 8, the chain moves by 8: 84907 + 8 = 84915, the value
		// GetString3079 passes.
		return StringTable.CachedStrings[3078] ?? StringTable.bkm(3078, 84907, 8);
	}

	public static string GetString3079()
	{
		return StringTable.CachedStrings[3079] ?? StringTable.bkm(3079, 84915, 12);
	}

	public static string GetString3080()
	{
		return StringTable.CachedStrings[3080] ?? StringTable.bkm(3080, 84927, 35);
	}

	public static string GetString3081()
	{
		return StringTable.CachedStrings[3081] ?? StringTable.bkm(3081, 84962, 30);
	}

	public static string GetString3082()
	{
		return StringTable.CachedStrings[3082] ?? StringTable.bkm(3082, 84992, 21);
	}

	public static string GetString3083()
	{
		return StringTable.CachedStrings[3083] ?? StringTable.bkm(3083, 85013, 15);
	}

	public static string GetString3084()
	{
		return StringTable.CachedStrings[3084] ?? StringTable.bkm(3084, 85028, 8);
	}

	public static string GetString3085()
	{
		return StringTable.CachedStrings[3085] ?? StringTable.bkm(3085, 85036, 18);
	}

	public static string GetString3086()
	{
		return StringTable.CachedStrings[3086] ?? StringTable.bkm(3086, 85054, 62);
	}

	public static string GetString3087()
	{
		return StringTable.CachedStrings[3087] ?? StringTable.bkm(3087, 85116, 52);
	}

	public static string GetString3088()
	{
		return StringTable.CachedStrings[3088] ?? StringTable.bkm(3088, 85168, 16);
	}

	public static string GetString3089()
	{
		// 78 is the largest third argument in the file, and 85184 + 78 = 85262 opens
		// GetString3090.
		return StringTable.CachedStrings[3089] ?? StringTable.bkm(3089, 85184, 78);
	}

	public static string GetString3090()
	{
		return StringTable.CachedStrings[3090] ?? StringTable.bkm(3090, 85262, 51);
	}

	public static string GetString3091()
	{
		return StringTable.CachedStrings[3091] ?? StringTable.bkm(3091, 85313, 21);
	}

	public static string GetString3092()
	{
		return StringTable.CachedStrings[3092] ?? StringTable.bkm(3092, 85334, 29);
	}

	public static string GetString3093()
	{
		return StringTable.CachedStrings[3093] ?? StringTable.bkm(3093, 85363, 27);
	}

	public static string GetString3094()
	{
		return StringTable.CachedStrings[3094] ?? StringTable.bkm(3094, 85390, 50);
	}

	public static string GetString3095()
	{
		return StringTable.CachedStrings[3095] ?? StringTable.bkm(3095, 85440, 22);
	}

	public static string GetString3096()
	{
		return StringTable.CachedStrings[3096] ?? StringTable.bkm(3096, 85462, 34);
	}

	public static string GetString3097()
	{
		return StringTable.CachedStrings[3097] ?? StringTable.bkm(3097, 85496, 18);
	}

	public static string GetString3098()
	{
		return StringTable.CachedStrings[3098] ?? StringTable.bkm(3098, 85514, 41);
	}

	public static string GetString3099()
	{
		return StringTable.CachedStrings[3099] ?? StringTable.bkm(3099, 85555, 61);
	}

	public static string GetString3100()
	{
		return StringTable.CachedStrings[3100] ?? StringTable.bkm(3100, 85616, 8);
	}

	public static string GetString3101()
	{
		return StringTable.CachedStrings[3101] ?? StringTable.bkm(3101, 85624, 49);
	}

	public static string GetString3102()
	{
		return StringTable.CachedStrings[3102] ?? StringTable.bkm(3102, 85673, 40);
	}

	public static string GetString3103()
	{
		return StringTable.CachedStrings[3103] ?? StringTable.bkm(3103, 85713, 39);
	}

	public static string GetString3104()
	{
		// 85752 + 54 = 85806, picked up by GetString3105.
		return StringTable.CachedStrings[3104] ?? StringTable.bkm(3104, 85752, 54);
	}

	public static string GetString3105()
	{
		return StringTable.CachedStrings[3105] ?? StringTable.bkm(3105, 85806, 18);
	}

	public static string GetString3106()
	{
		return StringTable.CachedStrings[3106] ?? StringTable.bkm(3106, 85824, 14);
	}

	public static string GetString3107()
	{
		return StringTable.CachedStrings[3107] ?? StringTable.bkm(3107, 85838, 9);
	}

	public static string GetString3108()
	{
		return StringTable.CachedStrings[3108] ?? StringTable.bkm(3108, 85847, 19);
	}

	public static string GetString3109()
	{
		return StringTable.CachedStrings[3109] ?? StringTable.bkm(3109, 85866, 53);
	}

	public static string GetString3110()
	{
		return StringTable.CachedStrings[3110] ?? StringTable.bkm(3110, 85919, 21);
	}

	public static string GetString3111()
	{
		return StringTable.CachedStrings[3111] ?? StringTable.bkm(3111, 85940, 29);
	}

	public static string GetString3112()
	{
		// A short step: 85969 + 4 = 85973, the second argument of GetString3113.
		return StringTable.CachedStrings[3112] ?? StringTable.bkm(3112, 85969, 4);
	}

	public static string GetString3113()
	{
		return StringTable.CachedStrings[3113] ?? StringTable.bkm(3113, 85973, 10);
	}

	public static string GetString3114()
	{
		return StringTable.CachedStrings[3114] ?? StringTable.bkm(3114, 85983, 32);
	}

	public static string GetString3115()
	{
		return StringTable.CachedStrings[3115] ?? StringTable.bkm(3115, 86015, 31);
	}

	public static string GetString3116()
	{
		// 2 is the smallest third argument here, shared only with GetString3119, and 86046 + 2 =
		// 86048 feeds GetString3117.
		return StringTable.CachedStrings[3116] ?? StringTable.bkm(3116, 86046, 2);
	}

	public static string GetString3117()
	{
		// 86048 + 3 = 86051 feeds GetString3118, so three consecutive getters advance the chain by
		// only 2, 3 and 35.
		return StringTable.CachedStrings[3117] ?? StringTable.bkm(3117, 86048, 3);
	}

	public static string GetString3118()
	{
		return StringTable.CachedStrings[3118] ?? StringTable.bkm(3118, 86051, 35);
	}

	public static string GetString3119()
	{
		// 86086 + 2 = 86088, the value GetString3120 starts from.
		return StringTable.CachedStrings[3119] ?? StringTable.bkm(3119, 86086, 2);
	}

	public static string GetString3120()
	{
		return StringTable.CachedStrings[3120] ?? StringTable.bkm(3120, 86088, 42);
	}

	public static string GetString3121()
	{
		return StringTable.CachedStrings[3121] ?? StringTable.bkm(3121, 86130, 23);
	}

	public static string GetString3122()
	{
		return StringTable.CachedStrings[3122] ?? StringTable.bkm(3122, 86153, 57);
	}

	public static string GetString3123()
	{
		// 86210 + 64 = 86274, passed by GetString3124.
		return StringTable.CachedStrings[3123] ?? StringTable.bkm(3123, 86210, 64);
	}

	public static string GetString3124()
	{
		return StringTable.CachedStrings[3124] ?? StringTable.bkm(3124, 86274, 55);
	}

	public static string GetString3125()
	{
		return StringTable.CachedStrings[3125] ?? StringTable.bkm(3125, 86329, 21);
	}

	public static string GetString3126()
	{
		return StringTable.CachedStrings[3126] ?? StringTable.bkm(3126, 86350, 40);
	}

	public static string GetString3127()
	{
		return StringTable.CachedStrings[3127] ?? StringTable.bkm(3127, 86390, 43);
	}

	public static string GetString3128()
	{
		return StringTable.CachedStrings[3128] ?? StringTable.bkm(3128, 86433, 63);
	}

	public static string GetString3129()
	{
		return StringTable.CachedStrings[3129] ?? StringTable.bkm(3129, 86496, 49);
	}

	public static string GetString3130()
	{
		return StringTable.CachedStrings[3130] ?? StringTable.bkm(3130, 86545, 51);
	}

	public static string GetString3131()
	{
		return StringTable.CachedStrings[3131] ?? StringTable.bkm(3131, 86596, 25);
	}

	public static string GetString3132()
	{
		return StringTable.CachedStrings[3132] ?? StringTable.bkm(3132, 86621, 43);
	}

	public static string GetString3133()
	{
		return StringTable.CachedStrings[3133] ?? StringTable.bkm(3133, 86664, 15);
	}

	public static string GetString3134()
	{
		return StringTable.CachedStrings[3134] ?? StringTable.bkm(3134, 86679, 30);
	}

	public static string GetString3135()
	{
		return StringTable.CachedStrings[3135] ?? StringTable.bkm(3135, 86709, 6);
	}

	public static string GetString3136()
	{
		return StringTable.CachedStrings[3136] ?? StringTable.bkm(3136, 86715, 5);
	}

	public static string GetString3137()
	{
		return StringTable.CachedStrings[3137] ?? StringTable.bkm(3137, 86720, 4);
	}

	public static string GetString3138()
	{
		return StringTable.CachedStrings[3138] ?? StringTable.bkm(3138, 86724, 5);
	}

	/// <summary>
	/// GetString3139 through GetString3144 each pass 4 as the third argument, so their second
	/// arguments step evenly: 86729, 86733, 86737, 86741, 86745, 86749. GetString3145 then resumes
	/// at 86753.
	/// </summary>
	public static string GetString3139()
	{
		return StringTable.CachedStrings[3139] ?? StringTable.bkm(3139, 86729, 4);
	}

	public static string GetString3140()
	{
		return StringTable.CachedStrings[3140] ?? StringTable.bkm(3140, 86733, 4);
	}

	public static string GetString3141()
	{
		return StringTable.CachedStrings[3141] ?? StringTable.bkm(3141, 86737, 4);
	}

	public static string GetString3142()
	{
		return StringTable.CachedStrings[3142] ?? StringTable.bkm(3142, 86741, 4);
	}

	public static string GetString3143()
	{
		return StringTable.CachedStrings[3143] ?? StringTable.bkm(3143, 86745, 4);
	}

	public static string GetString3144()
	{
		return StringTable.CachedStrings[3144] ?? StringTable.bkm(3144, 86749, 4);
	}

	public static string GetString3145()
	{
		return StringTable.CachedStrings[3145] ?? StringTable.bkm(3145, 86753, 6);
	}

	public static string GetString3146()
	{
		return StringTable.CachedStrings[3146] ?? StringTable.bkm(3146, 86759, 5);
	}

	public static string GetString3147()
	{
		return StringTable.CachedStrings[3147] ?? StringTable.bkm(3147, 86764, 4);
	}

	/// <summary>
	/// The third argument of 8 breaks the run of 4s, 5s and 6s around it: 86768 + 8 = 86776 for
	/// GetString3149.
	/// </summary>
	public static string GetString3148()
	{
		return StringTable.CachedStrings[3148] ?? StringTable.bkm(3148, 86768, 8);
	}

	public static string GetString3149()
	{
		return StringTable.CachedStrings[3149] ?? StringTable.bkm(3149, 86776, 5);
	}

	public static string GetString3150()
	{
		return StringTable.CachedStrings[3150] ?? StringTable.bkm(3150, 86781, 5);
	}

	public static string GetString3151()
	{
		return StringTable.CachedStrings[3151] ?? StringTable.bkm(3151, 86786, 19);
	}

	public static string GetString3152()
	{
		return StringTable.CachedStrings[3152] ?? StringTable.bkm(3152, 86805, 15);
	}

	public static string GetString3153()
	{
		// 86820 + 65 = 86885 becomes GetString3154's second argument.
		return StringTable.CachedStrings[3153] ?? StringTable.bkm(3153, 86820, 65);
	}

	public static string GetString3154()
	{
		return StringTable.CachedStrings[3154] ?? StringTable.bkm(3154, 86885, 61);
	}

	public static string GetString3155()
	{
		return StringTable.CachedStrings[3155] ?? StringTable.bkm(3155, 86946, 31);
	}

	public static string GetString3156()
	{
		return StringTable.CachedStrings[3156] ?? StringTable.bkm(3156, 86977, 16);
	}

	public static string GetString3157()
	{
		return StringTable.CachedStrings[3157] ?? StringTable.bkm(3157, 86993, 34);
	}

	public static string GetString3158()
	{
		return StringTable.CachedStrings[3158] ?? StringTable.bkm(3158, 87027, 46);
	}

	/// <summary>
	/// This is the last getter in the file, and 87073 + 38 = 87111 ends the chain, since no later
	/// call here continues from it. As with the others, the method reaches bkm only when
	/// CachedStrings[3159] reads null.
	/// </summary>
	public static string GetString3159()
	{
		return StringTable.CachedStrings[3159] ?? StringTable.bkm(3159, 87073, 38);
	}
}
