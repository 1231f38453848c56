/*
 * Supported interface languages. Each member carries its native display name and a culture tag.
 * Chinese is pinned to 0 and the others follow in order, so members should only be added at the
 * end.
 */
namespace ScreenRecorder.Classes
{
    public enum LanguageType
    {
        [Language("简体中文", "zh-CN")]
        Chinese=0,
        [Language("English", "en-US")]
        English,
        [Language("日本語", "ja-JP")]
        Japanese,
        [Language("한국어", "ko-KR")]
        Korean,
        [Language("Русский", "ru-RU")]
        Russian,
        [Language("Français", "fr-FR")]
        French,
        [Language("Deutsche", "de-DE")]
        German,
        [Language("ไทย", "th-TH")]
        Thai,
        [Language("Tiếng Việt", "vi-VN")]
        Vietnamese,
        [Language("Español", "es-ES")]
        Spanish,
        [Language("Português", "pt-PT")]
        Portuguese,
        
        
    }
}
