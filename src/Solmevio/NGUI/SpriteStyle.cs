/*
 * Stores a widget style as per-state arrays (colors, offsets, font sizes and names, sprite names,
 * text cases, sub-styles, scales, effect types and distances) plus one optional tween duration,
 * and reads them back by state index. Each internal Add method adds one entry per call and returns
 * this so calls can chain, so an entry's index is its position among Add calls of that kind. The
 * string overloads parse text first, using StringToVector3 for vectors. Getters check the index
 * through the matching Has method and fall back to a fixed default instead of throwing.
 */
using System.Globalization;
using UnityEngine;
using Solmevio.Utils;

namespace Solmevio.NGUI {
	/// <summary>
	/// Object to match to certain SpriteState Widget
	/// </summary>
	public class SpriteStyle {
		
		/// <summary>
		/// m_vColors is an array of array. index is equivalent to the state
		/// Single state may support multiple color (e.g hover state with 2 color, white   - blue)
		/// </summary>
		protected Color[][] 		m_vColors;
		
		/// <summary>
		/// Array of vectors for the particular widget
		/// poisition offset,scale amount, etc. 
		/// </summary>
		protected Vector3[]			m_vOffset;

		/// <summary>
		/// Font size based on index
		/// </summary>
		protected int[]				m_vFontSize;

		/// <summary>
		/// Nonrangeable Bitmap font file name
		/// </summary>
		protected string[] 			m_vFontName;

		/// <summary>
		/// Rangeable Bitmap font file name  ( bmFont exported in TrueType )
		/// </summary>
		protected string[]			m_vTrueTypeFontName;

		/// <summary>
		/// Texture/Sprite atlas name based on index
		/// </summary>
		protected string[] 			m_vSpriteName;

		/// <summary>
		/// Tween animation duration
		/// </summary>
		protected float? 			m_fDuration;

		/// <summary>
		/// Label casing for localization
		/// </summary>
		protected string[]			m_vTextCase;

		/// <summary>
		/// Sub Style Tag Name
		/// </summary>
		protected string[]			m_vSubStyle;

		/// <summary>
		/// Label Pro3D Effect Scale
		/// </summary>
		protected Vector3[]			m_vScales;

		/// <summary>
		/// Label Effect Type	:	Shadow,Glow, etc
		/// </summary>
		protected string[]			m_vEffectType;

		/// <summary>
		/// Label Effect Distance for the OUtliner effect
		/// </summary>
		protected Vector2[] 		m_vEffectDistance;

		/// <summary>
		/// Group Name
		/// </summary>
		public string 				m_sGroup;

		/// <summary>
		/// Every array starts null and the duration starts unset, so each Has method returns false
		/// until the matching Add method has run.
		/// </summary>
		public SpriteStyle() {

		}
		#region Getter 
		/// <summary>
		/// Momentarily takes the first element of Color array
		/// </summary>
		public Color GetColor( int iIndex ){ return HasColor( iIndex ) ? m_vColors[iIndex][0] : Color.white; }

		/// <summary>
		/// Gets the colors.
		/// </summary>
		public Color[] GetColors( int iIndex ){ return HasColor( iIndex ) ? m_vColors[iIndex] : null;}
		
		/// <summary>
		/// A state counts as colored only if its inner array is non-null and non-empty, which lets
		/// GetColor read element 0 without further checks.
		/// </summary>
		public bool HasColor( int iIndex ){
			if( m_vColors == null ||  iIndex < 0 || iIndex >= m_vColors.Length ) return false;
			if( m_vColors[iIndex] == null || m_vColors[iIndex].Length == 0 ) return false;
			return true;
		}

		/// <summary>
		/// positionoffset or other unknown thing
		/// </summary>
		public Vector3 GetOffset( int iIndex ){ return HasOffset( iIndex ) ? m_vOffset[iIndex] : Vector3.zero; }
		public Vector3[] GetOffsets(){ return m_vOffset; }
		/// <summary>
		/// This and the other vector and string Has methods check only the outer array and its
		/// bounds; they do not look at the stored value.
		/// </summary>
		public bool HasOffset( int iIndex ){ return ( m_vOffset == null ||  iIndex < 0 || iIndex >= m_vOffset.Length ) ? false : true; }

		public int GetFontSize( int iIndex ){ return HasFontSize( iIndex ) ? m_vFontSize[iIndex] : 0; }
		public int[] GetFontSizes() { return m_vFontSize;}
		public bool HasFontSize( int iIndex ){ return ( m_vFontSize == null ||  iIndex < 0 || iIndex >= m_vFontSize.Length ) ? false : true; }

		public string GetFontName( int iIndex ){ return HasFontName( iIndex ) ? m_vFontName[iIndex] : null; }
		public string[] GetFontNames(){ return m_vFontName; }
		/// <summary>
		/// A stored null name still makes this return true, so GetFontName returns null both for a
		/// stored null and for a missing index.
		/// </summary>
		public bool HasFontName( int iIndex ){ return ( m_vFontName == null ||  iIndex < 0 || iIndex >= m_vFontName.Length ) ? false : true; }

		public string GetTrueTypeFontName( int iIndex ){ return HasTrueTypeFontName( iIndex ) ? m_vTrueTypeFontName[iIndex] : null; }
		public string[] GetTrueTypeFontNames(){ return m_vTrueTypeFontName; }
		public bool HasTrueTypeFontName( int iIndex ){ return ( m_vTrueTypeFontName == null ||  iIndex < 0 || iIndex >= m_vTrueTypeFontName.Length ) ? false : true; }

		public string GetSpriteName( int iIndex ){ return HasSpriteName( iIndex ) ? m_vSpriteName[iIndex] : null; }
		public string[] GetSpriteNames(){ return m_vSpriteName; }
		public bool HasSpriteName( int iIndex ){ return ( m_vSpriteName == null ||  iIndex < 0 || iIndex >= m_vSpriteName.Length ) ? false : true; }

		/// <summary>
		/// An unset duration reads as 0; use HasDuration to tell it apart from an explicit 0.
		/// </summary>
		public float GetDuration(){ return HasDuration() ? m_fDuration.Value : 0f; }
		public bool HasDuration(){ return m_fDuration.HasValue ? true : false; }

		public string GetTextCase( int iIndex ){ return HasTextCase( iIndex ) ? m_vTextCase[iIndex] : null; }
		public string[] GetTextCases(){ return m_vTextCase; }
		public bool HasTextCase( int iIndex ){ return ( m_vTextCase == null ||  iIndex < 0 || iIndex >= m_vTextCase.Length ) ? false : true; }

		public string GetSubStyle( int iIndex ){ return HasSubStyle( iIndex ) ? m_vSubStyle[iIndex] : null; }
		public string[] GetSubStyles(){ return m_vSubStyle; }
		public bool HasSubStyle( int iIndex ){ return ( m_vSubStyle == null ||  iIndex < 0 || iIndex >= m_vSubStyle.Length ) ? false : true; }

		/// <summary>
		/// A missing scale falls back to Vector3.one, not Vector3.zero as offsets do.
		/// </summary>
		public Vector3 GetScale( int iIndex ){ return HasScale( iIndex ) ? m_vScales[iIndex] : Vector3.one; }
		public Vector3[] GetScales(){ return m_vScales; }
		public bool HasScale( int iIndex ){ return ( m_vScales == null ||  iIndex < 0 || iIndex >= m_vScales.Length ) ? false : true; }
		
		/// <summary>
		/// Unlike the other string getters, this falls back to string.Empty instead of null.
		/// </summary>
		public string GetEffectType( int iIndex ){ return HasEffectType( iIndex ) ? m_vEffectType[iIndex] : string.Empty; }
		public string[] GetEffectType(){ return m_vEffectType; }
		public bool HasEffectType( int iIndex ){ return ( m_vEffectType == null ||  iIndex < 0 || iIndex >= m_vEffectType.Length ) ? false : true; }

		/// <summary>
		/// Like scale, a missing effect distance defaults to one on both axes.
		/// </summary>
		public Vector2 GetEffectDistance( int iIndex ){ return HasEffectDistance( iIndex ) ? m_vEffectDistance[iIndex] : Vector2.one; }
		public Vector2[] GetEffectDistances(){ return m_vEffectDistance; }
		public bool HasEffectDistance( int iIndex ){ return ( m_vEffectDistance == null ||  iIndex < 0 || iIndex >= m_vEffectDistance.Length ) ? false : true; }

		#endregion

		#region Setter
		/// <summary>
		/// One call adds exactly one state, however many colors it receives. For example,
		/// AddColor(white, blue) adds a single state that holds two colors. On the first call, the
		/// passed array itself becomes that state's entry.
		/// </summary>
		internal SpriteStyle AddColor( params Color[] vColor ){
			if( m_vColors == null ){
				m_vColors 			= new Color[1][];
				m_vColors[0] 	= vColor;
			}else{
				// For later calls, the field is set to what RenrenorArrayUtility.Merge returns for
				// the old array and a one-element array holding the new state. The other Add
				// methods use the same pattern.
				m_vColors 			= RenrenorArrayUtility.Merge( m_vColors, new Color[][]{ vColor } );
			}

			return this;
		}

		internal SpriteStyle AddOffset( Vector3 vOffset ){
			if( m_vOffset == null ){
				m_vOffset 			= new Vector3[]{ vOffset };
			}else{
				m_vOffset 			= RenrenorArrayUtility.Merge( m_vOffset, new Vector3[]{ vOffset } );
			}
			
			return this;
		}

		internal SpriteStyle AddFontSize( int iFontSize ){
			if( m_vFontSize == null ){
				m_vFontSize 				= new int[]{ iFontSize };
			}else{
				m_vFontSize 				= RenrenorArrayUtility.Merge( m_vFontSize, new int[]{ iFontSize } );
			}
			
			return this;
		}

		internal SpriteStyle AddFontName( string sFontName ){
			if( m_vFontName == null ){
				m_vFontName 		= new string[]{ sFontName };
			}else{
				m_vFontName 		= RenrenorArrayUtility.Merge( m_vFontName, new string[]{  sFontName } );
			}
			
			return this;
		}

		internal SpriteStyle AddTrueTypeFontName( string sFontName ){
			if( m_vTrueTypeFontName == null ){
				m_vTrueTypeFontName 		= new string[]{ sFontName };
			}else{
				m_vTrueTypeFontName 		= RenrenorArrayUtility.Merge( m_vTrueTypeFontName, new string[]{  sFontName } );
			}
			
			return this;
		}


		internal SpriteStyle AddSpriteName( string sSpriteName ){
			if( m_vSpriteName == null ){
				m_vSpriteName 		= new string[]{ sSpriteName };
			}else{
				m_vSpriteName 		= RenrenorArrayUtility.Merge( m_vSpriteName, new string[]{  sSpriteName } );
			}
			
			return this;
		}

		/// <summary>
		/// The duration is a single value rather than per state, so each call overwrites the
		/// previous one.
		/// </summary>
		internal SpriteStyle AddDuration( float fDuration ){
			m_fDuration			= fDuration;
			return this;
		}

		internal SpriteStyle AddTextCase( string sTextCase ){
			if( m_vTextCase == null ){
				m_vTextCase 				= new string[]{ sTextCase };
			}else{
				m_vTextCase 				= RenrenorArrayUtility.Merge( m_vTextCase, new string[]{ sTextCase } );
			}
			return this;
		}

		internal SpriteStyle AddSubStyle( string sSubStyle ){
			if( m_vSubStyle == null ){
				m_vSubStyle				= new string[]{ sSubStyle };
			}else{
				m_vSubStyle				= RenrenorArrayUtility.Merge( m_vSubStyle, new string[]{ sSubStyle } );
			}
			return this;
		}

		internal SpriteStyle AddScale( Vector3 vOffset ){
			if( m_vScales == null ){
				m_vScales 			= new Vector3[]{ vOffset };
			}else{
				m_vScales 			= RenrenorArrayUtility.Merge( m_vScales, new Vector3[]{ vOffset } );
			}

			return this;
		}

		internal SpriteStyle AddEffectType( string sEffectType ){
			if( m_vEffectType == null ){
				m_vEffectType			= new string[]{ sEffectType };
			}else{
				m_vEffectType			= RenrenorArrayUtility.Merge( m_vEffectType, new string[]{ sEffectType } );
			}
			return this;
		}

		internal SpriteStyle AddEffectDistance( Vector2 vDistance ){
			if( m_vEffectDistance == null ){
				m_vEffectDistance			= new Vector2[]{ vDistance };
			}else{
				m_vEffectDistance			= RenrenorArrayUtility.Merge( m_vEffectDistance, new Vector2[]{ vDistance } );
			}
			return this;
		}

		/// <summary>
		/// The text is split on every comma, and each piece becomes one Color through
		/// RenrenorColor. Two comma-separated pieces therefore give one state with two colors.
		/// </summary>
		internal SpriteStyle AddColor( string sColorString ){
			string[] vString 	= sColorString.Split(',');
			Color[] vColor		= new Color[ vString.Length ];
			for( int i = 0; i < vString.Length; i++) vColor[i] 		= new RenrenorColor( vString[i] );
			return AddColor( vColor );
		}

		/// <summary>
		/// Parses the text as up to three comma-separated numbers via StringToVector3.
		/// </summary>
		internal SpriteStyle AddOffset( string sColorString ){
			return AddOffset( StringToVector3( sColorString ) );
		}

		internal SpriteStyle AddScale( string sColorString ){
			return AddScale( StringToVector3( sColorString ) );
		}

		internal SpriteStyle AddEffectDistance( string sEffectDistance ){
			// The cast drops z, so "1,2" gives (1,2), and a third number is parsed but discarded.
			return AddEffectDistance( (Vector2)StringToVector3( sEffectDistance ) );
		}
		
		#endregion

		#region Static

		/// <summary>
		/// Every 'f' is removed first, so float-literal text such as "1.5f,2f" parses. Null or
		/// empty input returns zero. A piece that fails to parse becomes 0, and components with no
		/// text stay 0. Example: "1.5f, 2" becomes "1.5, 2", the pieces parse to 1.5 and 2 (leading
		/// spaces are allowed), and the result is (1.5, 2, 0).
		/// </summary>
		public static Vector3 StringToVector3( string sValue ){
			Vector3 vResult		= Vector3.zero;
			if( string.IsNullOrEmpty( sValue ) ) return vResult;
			sValue				= sValue.Replace( "f", string.Empty );
			int iSlot 			= 0;
			int lastString 		= 0;
			int index 			= 0;
			// The counter caps the loop at about a thousand passes, so the loop ends even if the
			// break below is never reached.
			int sanity 			= 999;
			do {
				index 			= sValue.IndexOf(',', lastString );
				if (index == -1) {
					index 		= sValue.Length;
				}
				// An empty piece, as in "1,,2", fails to parse and gives 0, so the result is (1,
				// 0, 2).
				string substr 	= sValue.Substring(lastString, index - lastString);
				float fVal;
				if( float.TryParse( substr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fVal ) ){

				}else{
					fVal		= 0;
				}
				// Pieces fill x, y and z through the Vector3 indexer in order; a fourth piece
				// makes that indexer throw.
				vResult[ iSlot++ ]	= fVal;
				lastString = index + 1;
				// The loop stops once parsing reaches the end, so a trailing comma adds no extra
				// slot. For example, "1,2," gives (1, 2, 0).
				if (lastString >= sValue.Length) break;
			} while (sanity-- > 0);
			return vResult;
		}
		#endregion
	}
}
