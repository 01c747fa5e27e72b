/*
 * Layout options for the editor model; TextAlign and VerticalAlign both start with Default = 0 and
 * carry Chinese Display names as labels, while ImageFloat has no Display names.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary.Editor.Model
{
    public enum TextAlign
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "默认")]
        Default = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "左对齐")]
        Left = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "居中")]
        Center = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "右对齐")]
        Right = 3,
    }

    public enum VerticalAlign
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "默认")]
        Default = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "顶端对齐")]
        Top = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "垂直居中")]
        Middle = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "底端对齐")]
        Bottom = 3,
    }
    /// <summary>
    /// ImageFloat starts at None = 0, so its Default is 1, unlike the Default = 0 of the two
    /// alignment enums.
    /// </summary>
    public enum ImageFloat
    {
        None = 0,
        Default = 1,
        Left = 2,
        Center = 3,
        Right = 4,
    }
}
