/*
 * Lists fourteen cultures, each paired with a plain language label in
 * LocalizedDescriptionAttribute. Each member name is a culture tag such as de-DE, written with an
 * underscore because a hyphen is not allowed in a C# identifier.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FCulture
    {
		/// <summary>
		/// de_DE comes first, so it has value 0 and is what an unset FCulture field holds.
		/// </summary>
		[LocalizedDescriptionAttribute("German", null, null)]
		de_DE,
		[LocalizedDescriptionAttribute("English", null, null)]
		en_GB,
		[LocalizedDescriptionAttribute("Spanish", null, null)]
		es_ES,
		[LocalizedDescriptionAttribute("Chinese (Simplified, PRC)", null, null)]
		zh_CN,
		[LocalizedDescriptionAttribute("Dutch", null, null)]
		nl_NL,
		[LocalizedDescriptionAttribute("Korean", null, null)]
		ko_KR,
		[LocalizedDescriptionAttribute("Turkish", null, null)]
		tr_TR,
		[LocalizedDescriptionAttribute("Japanese", null, null)]
		ja_JP,
		[LocalizedDescriptionAttribute("Russian", null, null)]
		ru_RU,
		[LocalizedDescriptionAttribute("Chinese (Traditional)", null, null)]
		zh_TW,
		[LocalizedDescriptionAttribute("French", null, null)]
		fr_FR,
		[LocalizedDescriptionAttribute("Czech", null, null)]
		cs_CZ,
		[LocalizedDescriptionAttribute("Polish", null, null)]
		pl_PL,
		[LocalizedDescriptionAttribute("Italian", null, null)]
		it_IT
    }
}
