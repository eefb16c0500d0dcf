/// <summary>
/// Anchor type in the global namespace used to locate embedded resources
/// by their full manifest name.
/// </summary>
internal class IDontKnowWhyWeHaveToDoThisButResourcesFailToLoadIfWeDont {
  /// <summary>
  /// Only the type's assembly is used, to find the embedded cursor resource by its full manifest
  /// name.
  /// </summary>
  public IDontKnowWhyWeHaveToDoThisButResourcesFailToLoadIfWeDont() {
  }
}
