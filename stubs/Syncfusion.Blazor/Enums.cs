// Stand-in for Syncfusion's shared Blazor enums (namespace Syncfusion.Blazor): the values the
// action editor passes to tabs.
namespace Syncfusion.Blazor
{
    /// <summary>Tab switch animation. The stand-in switches tabs without animation.</summary>
    public enum AnimationEffect { None, SlideRight, SlideLeft, FadeIn }

    /// <summary>When tab content is built. The stand-in always builds only the selected tab.</summary>
    public enum ContentLoad { Dynamic, Init, Demand }
}
