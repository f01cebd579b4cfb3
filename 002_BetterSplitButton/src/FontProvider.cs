using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

// implementation of defaults fonts
internal static class FontProvider
{
	private const float DefaultSize = 9f ;
	private const string PreferedFont1 = "Segoe UI" ;
	private const string PreferedFont2 = "Trebuchet MS" ;
	private const string PreferedFontFallback1 = "Tahoma" ;
	private const string PreferedFontFallback2 = "Verdana" ;

	/// <summary>
	/// The flags start true and are cleared the first time a name fails or is substituted. Being
	/// static, a cleared name is skipped for the rest of the process and never retried.
	/// </summary>
	private static bool preferedFont1Available = true ;
	private static bool preferedFont2Available = true ;
	private static bool preferedFontFallback1Available = true ;
	private static bool preferedFontFallback2Available = true ;

	// returns best font suited for UI
	public static Font CreateDefaultFont()
	{
		return CreateFont(FontProvider.DefaultSize, FontStyle.Regular);
	}

	// returns best font suited for UI of size
	public static Font CreateFontOfSize(float size)
	{
		return CreateFont(size, FontStyle.Regular);
	}

	// returns best font suited for UI of style
	public static Font CreateFontOfStyle(FontStyle style)
	{
		return CreateFont(FontProvider.DefaultSize, style);
	}

	// returns best font suited for UI of any style
	public static Font CreateFont(float size, FontStyle style)
	{
		Font font;

		// The order sets the preference: Segoe UI, Trebuchet MS, Tahoma, Verdana, then the control
		// default name, with the requested size and style kept at every step.
		if (preferedFont1Available) {
			if (TryLoadFont(PreferedFont1, size, style, out font, out preferedFont1Available))
				return font;
		}

		if (preferedFont2Available)
		{
			if (TryLoadFont(PreferedFont2, size, style, out font, out preferedFont2Available))
				return font ;
		}
		
		if (preferedFontFallback1Available) {
			if (TryLoadFont(PreferedFontFallback1, size, style, out font, out preferedFontFallback1Available))
				return font ;
		}
		
		if (preferedFontFallback2Available) {
			if (TryLoadFont(PreferedFontFallback2, size, style, out font, out preferedFontFallback2Available))
				return font ;
		}

		return new Font(Control.DefaultFont.Name, size, style);
	}

	// returns true and a font if the font is available, or returns false if it isn't available, system will use another font
	private static bool TryLoadFont(string fontname, float size, FontStyle style, out Font font, out bool available)
	{
		try {
			font = new Font(fontname, size, style);
		} catch (ArgumentException) {
			// check asap, so any dispose is not needed
			font = null;
			available = false;
			return false;
		}

		// if the system substituted another font, the requested one is flagged as not available
		if (!font.Name.Equals(fontname, StringComparison.OrdinalIgnoreCase)) {
			// The substituted font never reaches a caller, so it is released here.
			font.Dispose();
			available = false;
			return false;
		}

		available = true;
		return true;
	}
}
