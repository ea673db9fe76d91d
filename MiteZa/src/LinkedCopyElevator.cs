/*
 * Moves an FLinkedCopy between two heights as a progress step. Begin sets the copy's scale to the
 * original height and passes the difference (target minus original) as the third argument to
 * ScaleChildren. Advance sets the target height and passes the negated difference. Complete
 * repeats Begin, so it ends at the original height. GetStatusText joins two pooled strings, the
 * copy's name and the original height.
 */
using MiteZa.fobject;

internal sealed class LinkedCopyElevator : Timestamp, IProgressReporter
{
   private FLinkedCopy linkedCopy;
   private float newHeight;
   private float originalHeight;

   public LinkedCopyElevator(FLinkedCopy copy, float targetHeight, float startHeight)
   {
       SetLinkedCopy(copy);
       SetNewHeight(targetHeight);
       SetOriginalHeight(startHeight);
   }
   public FLinkedCopy GetLinkedCopy()
   {
       return linkedCopy;
   }
   public void SetLinkedCopy(FLinkedCopy copy)
   {
       linkedCopy = copy;
   }
   private float GetNewHeight()
   {
       return newHeight;
   }
   private void SetNewHeight(float value)
   {
       newHeight = value;
   }
   private float GetOriginalHeight()
   {
       return originalHeight;
   }
   private void SetOriginalHeight(float value)
   {
       originalHeight = value;
   }
   public void Begin()
   {
       GetLinkedCopy().SetScale(GetOriginalHeight());
       // Example: original 10 and target 12 give d = 2, so Begin passes 2 and Advance passes -2,
       // and each call undoes the other.
       float d = GetNewHeight() - GetOriginalHeight();
       GetLinkedCopy().ScaleChildren(0f, 0f, d);
   }
   public void Advance()
   {
       GetLinkedCopy().SetScale(GetNewHeight());
       float d = GetNewHeight() - GetOriginalHeight();
       GetLinkedCopy().ScaleChildren(0f, 0f, -d);
   }
   public void Complete()
   {
       Begin();
   }
   public string GetStatusText()
   {
       string d = StringPool.GetString(313783770);
       string o = GetLinkedCopy().Name;
       string t = StringPool.GetString(313783759);
       float w = GetOriginalHeight();
       return d + o + t + w.ToString();
   }
}
