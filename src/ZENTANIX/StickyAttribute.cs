/*
 * Declares StickyAttribute, an empty Unity property attribute carrying no data.
 */
namespace ZENTANIX
{
    public class StickyAttribute : UnityEngine.PropertyAttribute
    {
  
    }
}
