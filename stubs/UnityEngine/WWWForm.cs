// Stands in for the Unity engine: form fields sent by a WWW post, url-encoded.
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly StringBuilder m_Fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (m_Fields.Length > 0) m_Fields.Append('&');
			m_Fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(m_Fields.ToString()); } }
	}
}
