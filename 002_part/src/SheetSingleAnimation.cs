/*
 * Plays a sprite sheet by moving one material's texture offset across a grid of frames, with
 * optional sections that replay a frame range. Start builds the material and the sections, and it
 * has to run before ResetToBeginning, which uses the material. Each Update advances a fractional
 * frame counter, lets IterateSections snap or rewind it, then SetTextureOffset shows the frame.
 */
using UnityEngine;

public class SheetSingleAnimation : MonoBehaviour {
  private int currentAnimationFrame = 0;
  private int previousAnimationFrame = -1;
  public float animationSpeed;
  float animationOffset = 0f;
  public int numFramesInRow;
  public int numFramesTotal;
  public Vector2 frameSize;
  public bool isEnabled = false;
  Material mat;
  public bool loopAnimation = false;
  Section currentSection;
  Section[] sections;
  /// <summary>
  /// Each Vector3 is read as (start frame, end frame, repeat count), floored to ints; it is cleared
  /// after Start converts it.
  /// </summary>
  public Vector3[] _sections;
  int sectionState = 0;
  int lastEnteredSectionStart = -1;

  void Start() {
    // renderer.material gives this object its own material copy, so the offset changes affect only
    // it.
    mat = renderer.material;
    // The scale is one frame's share of the texture, e.g. a 64-pixel frame on a 256-pixel sheet
    // gives 0.25.
    mat.mainTextureScale = new Vector2(frameSize.x / mat.mainTexture.width, frameSize.y / mat.mainTexture.height);

    sections = new Section[_sections.Length];
    for (int i = 0; i < _sections.Length; i++) {
      sections[i] = new Section(_sections[i]);

    }
    _sections = null;
  }

  public void ResetToBeginning() {
    currentAnimationFrame = 0;
    animationOffset = 0f;
    lastEnteredSectionStart = -1;
    sectionState = 0;
    mat.mainTextureOffset = new Vector2(0, 0);
  }

  protected virtual void Update() {
    if (isEnabled) {
      previousAnimationFrame = currentAnimationFrame;
      animationOffset += animationSpeed * Time.deltaTime;
      // With numFramesTotal 8, an offset of 7.3 wraps to 0.3 (frame 0) when looping; otherwise
      // OnAnimationEnd is called and the offset keeps growing.
      if (animationOffset > numFramesTotal - 1) {
        if (loopAnimation) {
          animationOffset -= Mathf.Floor(animationOffset);
        }
        else {
          OnAnimationEnd();
        }
      }

      currentAnimationFrame = Mathf.FloorToInt(animationOffset);
      IterateSections();
      SetTextureOffset();
    }
  }

  void IterateSections() {
    // Section checks only run when the displayed frame has changed.
    if (currentAnimationFrame != previousAnimationFrame) { 
      if (sectionState == 0) { //not in a section
        for (int i = 0; i < sections.Length; i++) {
          Section section = sections[i];
          // Sections are checked in array order, and a start must lie beyond the last one entered,
          // so each is entered once until ResetToBeginning sets lastEnteredSectionStart back to
          // -1.
          if (currentAnimationFrame >= section.sectionStart && lastEnteredSectionStart < section.sectionStart) {
            currentAnimationFrame = section.sectionStart;
            sectionState = 1;
            currentSection = section;
            lastEnteredSectionStart = currentSection.sectionStart;
            break;
          }
        }
      }
      else if (sectionState == 1) { //in a section
        if (currentAnimationFrame > currentSection.sectionEnd) {
          if (currentSection.sectionRepeat > 1) {
            // The rewind keeps the fraction: offset 12.4 with start 10 becomes 10.4.
            animationOffset -= (Mathf.Floor(animationOffset) - lastEnteredSectionStart);
            currentAnimationFrame = lastEnteredSectionStart;
            // currentSection is a struct copy, so only the copy's count drops and the array entry
            // keeps its full repeat count for a later reset.
            currentSection.sectionRepeat -= 1;
          }
          else {
            sectionState = 0;
          }
        }
      }
    }
  }

  void SetTextureOffset() {
    Vector2 textureOffset = Vector2.zero;
    // Rows are counted down from the top of the texture: with 4 frames per row and scale 0.25,
    // frame 5 is row 1, column 1, giving offset (0.25, 0.5).
    textureOffset.y = 1 - mat.mainTextureScale.y - (Mathf.FloorToInt((float)currentAnimationFrame / (float)numFramesInRow) * mat.mainTextureScale.y) % 1;
    textureOffset.x = (currentAnimationFrame % numFramesInRow) * mat.mainTextureScale.x;
    mat.mainTextureOffset = textureOffset;
  }

  protected virtual void OnAnimationEnd() {
  }

  /// <summary>
  /// Both constructors fill every field; the Vector3 one floors x, y and z.
  /// </summary>
  public struct Section {
    public int sectionStart;
    public int sectionEnd;
    public int sectionRepeat;
    public Section(int _sectionStart, int _sectionEnd, int _sectionRepeat) {
      sectionStart = _sectionStart;
      sectionEnd = _sectionEnd;
      sectionRepeat = _sectionRepeat;
    }
    public Section(Vector3 v) {
      sectionStart = Mathf.FloorToInt(v.x);
      sectionEnd = Mathf.FloorToInt(v.y);
      sectionRepeat = Mathf.FloorToInt(v.z);
    }

    public override string ToString() {
      return "start: " + sectionStart.ToString() + " end: " + sectionEnd.ToString() + " repeat: " + sectionRepeat.ToString();
    }
  }
}
