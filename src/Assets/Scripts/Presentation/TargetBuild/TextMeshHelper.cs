using UnityEngine;

public class TextMeshHelper : MonoBehaviour {
	private TextMesh m_TextMesh;
	public bool IsShadow;
	public bool IsOutline;
	public string KeyString;
	public bool useAnimation;
	public Color Color = Color.white;
	public Color ShadowColor = Color.black;
	public Vector2 ShadowOffset = new Vector2(1f, -1f);
	public Color OutlineColor = Color.black;
	public float OutlineOffset = 1f;

	public string text {
		get{ return GetComponent<TextMesh>().text; }
		set{ SetText(value); }
	}

	[SerializeField]
	private GameObject m_ShadowTextMesh;
	GameObject[] m_OutlineTextMesh = new GameObject[9];
	private GameObject m_OutlineList;
	public bool IsDynamic;

	public bool AdjustLocalizeSize;
	public bool isAutoLineFeed;
	private float m_baseCharacterSize;

	public float m_CharacterTimeSpan = 0.03f;
	public string m_GameString = string.Empty;

	public bool m_ReadAllGameString;
	public bool m_SpeechFlag;
	private bool m_SpeechingFlag;
	private float m_TimeSpan;
	private string m_Text;
	private int m_TextIndex;
	public static bool m_IsFinished;

	// Use this for initialization
	void Start() {
		m_TextMesh = GetComponent<TextMesh>(); 
		
		m_baseCharacterSize = m_TextMesh.characterSize;
		if(m_TextMesh != null) {
			m_TextMesh.color = Color;
			m_TextMesh.tabSize = -10f;
			UpdateText();
		}
		if(m_SpeechFlag == true) {
			SpeechStart();
		}
		if(m_GameString.Length > 0) {
			SetText(GameString.GetString(m_GameString));
		}
		if(animation == null) {
			useAnimation = false;
		}
	}
	
	public static void ResetStaticValues()
	{
		m_IsFinished = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(useAnimation && animation != null && animation.isPlaying) {
			TextMesh textMesh = GetComponent<TextMesh>();
			SetText(textMesh.text);
		}
		if(m_SpeechingFlag == true) {
			Speech();
		}
	}
	
	public void UpdateText() {
		if(m_ReadAllGameString == true) {
			SetText(GameString.GetAllString() + "0123456789+-");
		}
		else if(string.IsNullOrEmpty(KeyString) == false) {
			SetTextByKeyString(KeyString);
		}
		else {
			SetText(GetComponent<TextMesh>().text);
		}
	}
	
	public void SetTextByKeyString(string keyString, bool isAutoLineFeed = true, string extraText = "")
	{
		string tmpText = GameString.GetString(keyString + "_r", false); //サイズの全角半角に対応したローカライズ
		if (tmpText != null)
		{
			int indexParent = tmpText.IndexOf("(");
			if (indexParent >= 0)
			{
				tmpText = tmpText.Insert (indexParent, (isAutoLineFeed ? extraText + "<size='24'>\n" : extraText + "<size='24'>")) + "</size>";
			}
		}
		else
		{
			tmpText = GameString.GetString(keyString, false);
			if ( null == tmpText )
			{
				tmpText = keyString;
			}
			tmpText += extraText;
		}
		
		string text = tmpText;
		SetText(text);
		if(AdjustLocalizeSize == true) {
			int orgLengh = GameString.GetStringLength(keyString);
			if(orgLengh * 2 < text.Length) {
				Debug.Log("before:" + GetComponent<TextMesh>().characterSize);
				GetComponent<TextMesh>().characterSize = m_baseCharacterSize * (orgLengh * 2f / (float)text.Length);
				Debug.Log("after:" + GetComponent<TextMesh>().characterSize);
			}
		}
	}
	
	public void SetAlpha(float alpha) {
		if(alpha < 0) {
			alpha = 0;
		}
		
		TextMesh textMesh = GetComponent<TextMesh>();
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
		SetTagAlpha(textMesh, alpha);
		if(IsShadow == true && m_ShadowTextMesh != null) {
			TextMesh shadow = m_ShadowTextMesh.GetComponent<TextMesh>();
			shadow.color = new Color(shadow.color.r, shadow.color.g, shadow.color.b, alpha);
		}
		if(IsOutline == true && m_OutlineList != null) {
			foreach(Transform outlineChild in m_OutlineList.transform) {
				TextMesh outline = outlineChild.GetComponent<TextMesh>();
				outline.color = new Color(outline.color.r, outline.color.g, outline.color.b, alpha);
			}
		}
	}
	
	public void SetColor(Color color) {
		if(m_TextMesh != null) {
			m_TextMesh.color = color;
			Color = color;
		}
		else {
			m_TextMesh = GetComponent<TextMesh>();
			m_TextMesh.color = color;
			Color = color;
		}
	}
	
	/// <summary>
	/// テキスト中のAlphaカラー値をあげる
	/// </summary>
	public void SetTagAlpha(TextMesh textMesh, float alpha) {
		string COLOR_TAG_HEAD = "<color";
		string COLOR_TAG_TAIL = ">";
		string COLOR_TAG_ALPHA_TAIL = "</color>";
		
		string strAlpha = ((int)(255 * alpha)).ToString("x");
		strAlpha = strAlpha.Length==1 ? "0" + strAlpha : strAlpha;
		
		int colorTagHeadIndex = textMesh.text.IndexOf(COLOR_TAG_HEAD);
		while(0 <= colorTagHeadIndex) {
			int colorTagTailIndex = textMesh.text.IndexOf(COLOR_TAG_TAIL, colorTagHeadIndex) - colorTagHeadIndex;
			if(colorTagTailIndex == 16) { // <color='#RRGGBB'>
				textMesh.text = textMesh.text.Insert(textMesh.text.IndexOf(COLOR_TAG_HEAD, colorTagHeadIndex) + 15, strAlpha);
			}
			else if(colorTagTailIndex == 18) { // <color='#RRGGBBAA'>
				textMesh.text = textMesh.text.Remove(textMesh.text.IndexOf(COLOR_TAG_HEAD, colorTagHeadIndex) + 15, 2);
				textMesh.text = textMesh.text.Insert(textMesh.text.IndexOf(COLOR_TAG_HEAD, colorTagHeadIndex) + 15, strAlpha);
			}
			
			int nextIndex = textMesh.text.IndexOf(COLOR_TAG_ALPHA_TAIL,colorTagHeadIndex) + COLOR_TAG_ALPHA_TAIL.Length;
			if(nextIndex < textMesh.text.Length) {
				colorTagHeadIndex = textMesh.text.IndexOf(COLOR_TAG_HEAD, nextIndex);
			}
			else {
				break;
			}
		}
		
	}
	
	public void SetText(string text) {
		if(isAutoLineFeed == true) {
			text = AutoLineFeed(text);
		}
		
		TextMesh textMesh = GetComponent<TextMesh>();
		textMesh.color = Color;
		textMesh.text = text;

		if (IsShadow) {
			if(transform.FindChild("Shadow") == null) {
				m_ShadowTextMesh = new GameObject( "Shadow" );
				m_ShadowTextMesh.transform.parent = transform;
				m_ShadowTextMesh.transform.localPosition = new Vector3(ShadowOffset.x, ShadowOffset.y, 0.1f);
				m_ShadowTextMesh.transform.localScale    = Vector3.one;

				TextMesh baseText = GetComponent<TextMesh>();
				TextMesh shadowText = m_ShadowTextMesh.AddComponent<TextMesh>();
				shadowText.text = RemoveColorTagText(text);
				shadowText.font = baseText.font;
				shadowText.fontSize = baseText.fontSize;
				shadowText.characterSize = baseText.characterSize;
				shadowText.renderer.material = baseText.font.material;
				shadowText.anchor = baseText.anchor;
				shadowText.alignment = baseText.alignment;
				shadowText.color = ShadowColor;
				shadowText.lineSpacing = baseText.lineSpacing;
				shadowText.gameObject.layer = baseText.gameObject.layer;
			}
			else {
				if(m_ShadowTextMesh == null) {
					m_ShadowTextMesh = transform.FindChild("Shadow").gameObject;
				}
				
				TextMesh baseText = GetComponent<TextMesh>();
				TextMesh shadowText = m_ShadowTextMesh.GetComponent<TextMesh>();

				if(shadowText != null) {
					shadowText.text = RemoveColorTagText(text);
					shadowText.font = baseText.font;
					shadowText.fontSize = baseText.fontSize;
					shadowText.characterSize = baseText.characterSize;
					shadowText.renderer.material = baseText.font.material;
					shadowText.anchor = baseText.anchor;
					shadowText.alignment = baseText.alignment;
					shadowText.color = ShadowColor;
					shadowText.lineSpacing = baseText.lineSpacing;
					shadowText.gameObject.layer = baseText.gameObject.layer;
				}
			}
		}
		if(IsOutline) {
			if(transform.FindChild("OutlineList") == null) {
				TextMesh baseText = GetComponent<TextMesh>();
				
				m_OutlineList = new GameObject("OutlineList");
				m_OutlineList.transform.parent = transform;
				m_OutlineList.transform.localPosition = Vector3.zero;
				m_OutlineList.transform.localScale    = Vector3.one;
				m_OutlineList.transform.localEulerAngles = Vector3.zero;
				m_OutlineList.layer = baseText.gameObject.layer;

				float OutlineOffsetX = -OutlineOffset;
				float OutlineOffsetY = -OutlineOffset;
				for(int i = 0; i < 9; i++) {
					if(i != 4) {
						m_OutlineTextMesh[i] = new GameObject( "Outline_" + i );
						m_OutlineTextMesh[i].transform.parent = m_OutlineList.transform;
						m_OutlineTextMesh[i].transform.localPosition = new Vector3(OutlineOffsetX, OutlineOffsetY, 0.1f);
						m_OutlineTextMesh[i].transform.localScale    = Vector3.one;
						m_OutlineTextMesh[i].transform.localEulerAngles = Vector3.zero;
						
						TextMesh outlineText = m_OutlineTextMesh[i].AddComponent<TextMesh>();
						outlineText.text = RemoveColorTagText(text);
						outlineText.font = baseText.font;
						outlineText.fontSize = baseText.fontSize;
						outlineText.characterSize = baseText.characterSize;
						outlineText.renderer.material = baseText.font.material;
						outlineText.anchor = baseText.anchor;
						outlineText.alignment = baseText.alignment;
						outlineText.color = OutlineColor;
						outlineText.lineSpacing = baseText.lineSpacing;
						outlineText.gameObject.layer = baseText.gameObject.layer;
					}
					
					OutlineOffsetX = OutlineOffsetX + OutlineOffset;
					if(i % 3 == 2) {
						OutlineOffsetX = -OutlineOffset;
						OutlineOffsetY = OutlineOffsetY + OutlineOffset;
					}
				}
			}
			else {
				if(m_OutlineList == null) {
					m_OutlineList = transform.FindChild("OutlineList").gameObject;
				}
				
				TextMesh baseText = GetComponent<TextMesh>();
				if(m_OutlineList != null) {
					foreach(Transform outlineChild in m_OutlineList.transform) {
						TextMesh outlineText = outlineChild.GetComponent<TextMesh>();
						outlineText.text = RemoveColorTagText(text);
						outlineText.font = baseText.font;
						outlineText.fontSize = baseText.fontSize;
						outlineText.characterSize = baseText.characterSize;
						outlineText.renderer.material = baseText.font.material;
						outlineText.anchor = baseText.anchor;
						outlineText.alignment = baseText.alignment;
						outlineText.color = OutlineColor;
						outlineText.lineSpacing = baseText.lineSpacing;
						outlineText.gameObject.layer = baseText.gameObject.layer;
					}
				}
			}
		}
	}
	
	public void DestroyOption(string text) {
		if(transform.FindChild("Shadow") != null) {
			m_ShadowTextMesh = null;
			Destroy(transform.FindChild("Shadow").gameObject);
		}
		if(transform.FindChild("OutlineList") != null) {
			m_OutlineList = null;
			Destroy(transform.FindChild("OutlineList").gameObject);
		}
		
		
		SetText(text);
	}
	
	public void SpeechStart() {
		m_TimeSpan = Time.time;
		m_TextIndex = 0;
		m_Text = m_TextMesh.text;
		m_TextMesh.text = string.Empty;
		
		m_IsFinished = false;
		m_SpeechingFlag = true;
	}
	
	public void Speech() {
		if(m_TextMesh == null || m_Text == null || m_Text.Length <= 0)
		{ return; }
		
		if(Time.time - m_TimeSpan <= m_CharacterTimeSpan) {
			return;
		}
		
		if(m_TextIndex <= m_Text.Length) {
			m_TimeSpan = Time.time;
			
			string tagHead = "<color";
			string tagTail = "</color>";
			int tagHeadCount = 0;
			int searchIndex = 0;
			int index = 0;
			while((index = m_Text.IndexOf(tagHead, searchIndex)) != -1 && index <= m_TextIndex) {
				searchIndex = index + tagHead.Length + 1;
				tagHeadCount++;
			}
			searchIndex = 0;
			while(searchIndex < m_Text.Length && (index = m_Text.IndexOf(tagTail, searchIndex)) != -1 && index <= m_TextIndex) {
				searchIndex = index + tagTail.Length + 1;
				tagHeadCount--;
			}
			if(m_Text.IndexOf(tagHead, m_TextIndex) == m_TextIndex) {
				while(m_TextIndex < m_Text.Length && m_Text[m_TextIndex] != '>') {
					m_TextIndex++;
				}
			}
			else if(m_Text.IndexOf(tagTail, m_TextIndex) == m_TextIndex) {
				m_TextIndex = m_TextIndex + tagTail.Length;
			}
			
			if(m_TextIndex < m_Text.Length) {
				m_TextIndex++;
			}
			
			string tmpText = m_Text.Substring(0, m_TextIndex);
			if(tagHeadCount != 0) {
				tmpText = tmpText + tagTail;
			}
			m_TextMesh.text = tmpText;
			
			if(m_TextIndex == m_Text.Length) {
				m_IsFinished = true;
			}
		}
		else {
			m_IsFinished = true;
		}
	}
	
	public void SpeechFinish() {
		m_TextIndex = m_Text.Length;
		m_TimeSpan = 0f;
		Speech();
		
		m_SpeechingFlag = false;
		m_IsFinished = true;
	}
	
	/// <summary>
	/// テキスト中のColorタグ情報を削除する
	/// </summary>
	public string RemoveColorTagText(string text) {
		string COLOR_TAG_HEAD = "<color";
		string COLOR_TAG_TAIL = ">";
		string COLOR_TAG_ALPHA_TAIL = "</color>";
		
		text = text.Replace(COLOR_TAG_ALPHA_TAIL, string.Empty);
		while(text.IndexOf(COLOR_TAG_HEAD) != -1) {
			text = text.Remove(text.IndexOf(COLOR_TAG_HEAD), text.IndexOf(COLOR_TAG_TAIL, text.IndexOf(COLOR_TAG_HEAD)) - text.IndexOf(COLOR_TAG_HEAD) + 1);
		}
		return text;
	}
	
	public int GetTextLineCount()
	{
		TextMesh objTextMesh = GetComponent<TextMesh>();
		return objTextMesh.text.Length - objTextMesh.text.Replace("\n", string.Empty).Length;
	}
	
	public void SetEnable(bool enable) {
		GetComponent<MeshRenderer>().enabled = enable;
		_SetEnable(transform, enable);
	}
	
	private void _SetEnable(Transform parent, bool enable) {
		foreach(Transform child in parent) {
			MeshRenderer renderer = child.GetComponent<MeshRenderer>();
			if(renderer != null) {
				renderer.enabled = enable;
			}
			_SetEnable(child, enable);
		}
	}
	
	private string AutoLineFeed(string text) {
		int wordNum_Line = 12;
		int lineNum = 1;
		string lineFeed = "\n";
		
		if(Property.LanguageIndex == Property.LANGUAGES.EN) {
			return text;
		}
		
		while(true) {
			int wordNum = wordNum_Line * lineNum + (lineNum - 1) * lineFeed.Length;
			if(text.Length > wordNum) {
				text = text.Insert(wordNum, lineFeed);
			}
			else {
				break;
			}
			lineNum++;
		}
		return text;
	}
}
