// The kinds of UseRubyDialog that are passed by name.
public enum DialogType
{
	skiptime_single,
}
