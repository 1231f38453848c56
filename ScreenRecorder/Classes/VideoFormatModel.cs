/*
 * One video format choice; SettingService builds these from the VedioType enum names, with
 * FieldName always equal to DisplayName.
 */
using System;
using System.Windows;

namespace ScreenRecorder.Classes
{
    public class VideoFormatModel : IComparable<VideoFormatModel>
    {
        public int CompareTo(VideoFormatModel compareModel)
        {
            return this.FieldName.CompareTo(compareModel.FieldName);
        }

        public string FieldName { get; set; } = String.Empty;

        public string DisplayName { get; set; } = String.Empty;
    }
}
