/*
 * Checks whether printable models overlap by drawing them from above into an offscreen framebuffer
 * and reading back pixels that a stencil test lets through. UpdateOutlines is the entry point:
 * when the renderer is dirty and collision detection is on, it gathers models whose first child is
 * dirty, the models they touch by box intersection and those recorded in overlapMap on the
 * previous run. It then calls TestVisibility for each against the models whose clip boxes reach
 * it. TestVisibility sets a top-down orthographic camera and runs up to two RenderPass calls, and
 * the result is written to isCollisionActive. Initialize must succeed before TestVisibility draws
 * anything.
 */
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class OcclusionRenderer : IDisposable
{
    Guid id = Guid.NewGuid();
    /// <summary>
    /// A value of -1 means no GL object has been created yet; Dispose checks only framebuffer
    /// before deleting all three.
    /// </summary>
    int framebuffer = -1;
    int depthRenderbuffer = -1;
    int colorRenderbuffer = -1;
    /// <summary>
    /// RGBA readback buffer of width * height * 4 bytes, allocated by Initialize and filled by each
    /// RenderPass.
    /// </summary>
    byte[] pixels;

    public int width;
    public int height;
    /// <summary>
    /// Becomes true only when Initialize ends with neither a GL error nor a framebuffer status
    /// message.
    /// </summary>
    public bool isInitialized = false;
    /// <summary>
    /// UpdateOutlines does nothing until this is set by MarkDirty, and it clears the flag after a
    /// full run.
    /// </summary>
    public bool isDirty = false;

    /// <summary>
    /// Once this is non-empty, HasGlError stays true and every later Initialize returns at once;
    /// nothing in this class clears it.
    /// </summary>
    public string glError = string.Empty;

    public string glFramebufferInfo = string.Empty;

    /// <summary>
    /// Set by TestVisibility and read by RenderPass for the covering plane, so RenderPass is only
    /// meaningful inside a TestVisibility call.
    /// </summary>
    float viewSize, centerX, centerY, planeZ;

    public OcclusionRenderer()
    {
        // A document reset only marks the renderer dirty; the actual check waits for the next
        // UpdateOutlines call.
        MessageBus.GetInstance().Subscribe<DocumentResetMessage>(OnDocumentReset, default(Guid));
    }

    /// <summary>
    /// Static, so it is shared by every instance. Each model id maps to the ids of other models
    /// whose clip box intersects its bounding box, as of the last completed UpdateOutlines.
    /// </summary>
    static Dictionary<Guid, List<Guid>> overlapMap = new Dictionary<Guid, List<Guid>>();
    void OnDocumentReset(DocumentResetMessage message)
    {
        MarkDirty();
    }
    public void MarkDirty()
    {
        this.isDirty = true;
    }
    /// <summary>
    /// Compares every pair of ObjectKind.Model entries, so the cost grows with the square of the
    /// model count. The test uses the other model's clip box against this model's bounding box, so
    /// an entry need not be mirrored.
    /// </summary>
    static void BuildOverlapMap()
    {
        overlapMap.Clear();

        foreach (var stl in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Model))
        {
            overlapMap.Add(stl.Id, new List<Guid>());

            foreach (var t in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Model && m.Id != stl.Id))
            {
                if (t.GetClipBox().Intersects(stl.GetBoundingBox()))
                    overlapMap[stl.Id].Add(t.Id);
            }
        }
    }
    public static void UpdateOutlines(OcclusionRenderer renderer)
    {
        if (!ToolbarCommands.CollisionDetection.IsActive())
            return;
        if (renderer == null)
            return;
        if (!renderer.isDirty)
            return;

        //skip if there is only one object
        if (PrintSession.Models.Count < 2)
            return;
        if (PrintSession.History.IsInteracting)
            return;

        // Lazily creates a 1000 x 1000 target. If creation fails, isInitialized stays false,
        // TestVisibility returns false and every candidate ends up with isCollisionActive false.
        if (!renderer.isInitialized)
            renderer.Initialize(1000, 1000);

        // The keys are the models to re-evaluate and the values are their results, which start at
        // false. Each model's GetChildren() must contain at least one entry, since First() is
        // called on it.
        Dictionary<StlModel, bool> dictStlCullList = new Dictionary<StlModel, bool>();

        foreach (var stl in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Model))
        {
            if (stl.GetChildren().First().anyDirty == false)
                continue;

            if (!dictStlCullList.ContainsKey(stl)) dictStlCullList.Add(stl, false);

            // Models the dirty model now reaches are retested too, because their collision state
            // may have changed.
            foreach (var stlOnBack in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Model && m.Id != stl.Id))
            {
                if (stl.GetClipBox().Intersects(stlOnBack.GetBoundingBox()))
                    if (!dictStlCullList.ContainsKey(stlOnBack)) dictStlCullList.Add(stlOnBack, false);
            }

            // Models that overlapped this one on the last run are added as well, so a model that
            // was moved away gets its flag set back to false.
            if (overlapMap.ContainsKey(stl.Id))
            {
                foreach (var stlOnFront in overlapMap[stl.Id])
                {
                    // Returns null when the id no longer matches a model, for example after the
                    // model was removed since the map was built.
                    var stlFront = PrintSession.Models.FirstOrDefault(m => m.GetMode() == ObjectKind.Model && m.Id == stlOnFront);
                    if (stlFront != null && !dictStlCullList.ContainsKey(stlFront))
                        dictStlCullList.Add(stlFront, false);
                }
            }
        }

        foreach (var stl in dictStlCullList.Keys)
        {
            var stlObstList = new List<StlModel>();

            // The obstacles are the other models whose clip box intersects this candidate's
            // bounding box.
            foreach (var stlOnFront in PrintSession.Models.Where(m => m.GetMode() == ObjectKind.Model && m.Id != stl.Id))
            {
                if (stl.GetBoundingBox().Intersects(stlOnFront.GetClipBox()))
                    stlObstList.Add(stlOnFront);
            }

            // With no obstacle the candidate stays false and nothing is drawn.
            if (stlObstList.Count > 0)
                if (renderer.TestVisibility(stl, stlObstList))
                    dictStlCullList[stl] = true;
        }

        foreach (var stl in dictStlCullList.Keys)
        {
            stl.isCollisionActive = dictStlCullList[stl];
            // The dirty flag is cleared for every candidate, including neighbours that were added,
            // not only the models that triggered the run.
            stl.GetChildren().First().anyDirty = false;
        }
        // The map is rebuilt after the results are written, so the next run can find models that
        // overlap now.
        BuildOverlapMap();
        renderer.isDirty = false;
    }
    public bool HasGlError()
    {
        if (!string.IsNullOrEmpty(glError))
            return true;
        if (!string.IsNullOrEmpty(glFramebufferInfo))
            return true;
        return false;
    }
    /// <summary>
    /// Creates a framebuffer with an RGBA8 color renderbuffer and a 24-bit depth plus 8-bit stencil
    /// renderbuffer; RenderPass needs the stencil part. The binding in place on entry is read first
    /// and restored afterwards, so the caller's framebuffer stays bound.
    /// </summary>
    public void Initialize(int newWidth, int newHeight)
    {
        if(HasGlError())
            return;

        int previousFramebuffer = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
        Dispose();

        width = newWidth;
        height = newHeight;
        // For example, 1000 x 1000 gives 4,000,000 bytes.
        pixels = new byte[width * height * 4];

        AppBootstrap.GetDeviceService().GlGenFramebuffers(1, out framebuffer);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);

        AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out colorRenderbuffer);
        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, colorRenderbuffer);
        AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba8, width, height);
        AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, colorRenderbuffer);

        AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out depthRenderbuffer);
        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, depthRenderbuffer);
        AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Depth24Stencil8, width, height);
        AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthStencilAttachment, RenderbufferTarget.Renderbuffer, depthRenderbuffer);

        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, previousFramebuffer);

        string error;
        if (GlHelper.GetError(out error))
            glError = error;

        string framebufferStatus;
        if (GlHelper.CheckFramebuffer(framebuffer, out framebufferStatus))
            glFramebufferInfo = framebufferStatus;

        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, previousFramebuffer);

        // On failure the collected GL error and framebuffer status go to the logger's error
        // display, joined by two pooled strings.
        if (!HasGlError())
            isInitialized = true;
        else
            AppBootstrap.GetLogger().ShowError(StringPool.GetString(313615902) + CoreExtensions.ToStringOrEmpty(glError) + StringPool.GetString(313760837) + CoreExtensions.ToStringOrEmpty(glFramebufferInfo));
    }
    public void EnsureSize(int newWidth, int newHeight)
    {
        // Reinitializes only when the size changes, and that reinitialization still does nothing
        // once an error has been recorded.
        if (this.width != newWidth || this.height != newHeight)
        {
            this.Initialize(newWidth, newHeight);
        }
    }
    /// <summary>
    /// Returns true if the target overlaps any obstacle as seen from above. The caller's
    /// framebuffer, viewport and transforms are saved first and restored at the end.
    /// </summary>
    public bool TestVisibility(StlModel target, List<StlModel> obstacles)
    {
        if (!this.isInitialized)
            return false;

        int num = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
        int[] array = new int[4];
        AppBootstrap.GetDeviceService().GlGetIntegers(GetPName.Viewport, array);

        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        AppBootstrap.GetDeviceService().GlViewport(0, 0, width, height);
        // Multisampling, blending, dithering and sRGB conversion are switched off so the colors
        // read back are not blended or altered.
        GlHelper.DisableMultisample();
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Dither);
        if (!AppBootstrap.IsCrossPlatform)
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.FramebufferSrgb);

        PrintSession.SaveTransforms();

        var occluder = target.GetBoundingBox();

        // The square view side is the larger X or Y extent of the target's bounding box plus 1%.
        // For example, a 40 x 25 box gives 40.4.
        viewSize = occluder.Size().VectorX;
        if (occluder.Size().VectorY > viewSize)
            viewSize = occluder.Size().VectorY;
        viewSize *= 1.01f;

        // Starts from the target's clip box and widens to the highest top and the lowest bottom
        // across all obstacles.
        float zMaxOnBack = target.GetClipBox().GetMax().Z;
        float zMaxOnFront = target.GetClipBox().GetMin().Z;

        foreach (var stl in obstacles)
        {
            zMaxOnBack = Math.Max(stl.GetClipBox().GetMax().Z, zMaxOnBack);
            zMaxOnFront = Math.Min(stl.GetClipBox().GetMin().Z, zMaxOnFront);
        }

        // With tops at 30 and bottoms at 0, the eye sits at Z 31, the plane at 30.25 and H is 32.
        // Measured from the eye, the depth range from 0.5 to 32 then covers Z 30.5 down to -1,
        // which holds every model and the plane.
        float Z = zMaxOnBack + 1f;
        planeZ = Z - 0.75f;
        float H = (2f + (zMaxOnBack - zMaxOnFront));

        centerX = occluder.Center().VectorX;
        centerY = occluder.Center().VectorY;

        PrintSession.SetAuxTransform(Matrix42.Orthographic(viewSize, viewSize, 0.5f, H));
        // The camera looks straight down the Z axis, centred on the target's bounding box.
        PrintSession.SetBaseTransform(Matrix42.LookAt(new Vector32(centerX, centerY, Z), new Vector32(centerX, centerY, zMaxOnFront), Vector32.Front));

        List<StlModel> list = new List<StlModel> { target };
        // Pass 1 writes depth from the target alone and stencils the obstacles with their
        // children. Pass 2 runs only if pass 1 found nothing, and swaps the roles.
        var wasInterference = RenderPass(1, list, false, obstacles, true);

        bool wasInterferenceHole = false;
        if (!wasInterference)
            wasInterferenceHole = RenderPass(2, obstacles, true, list, false);

        // Puts back ordinary depth-tested, unculled, stencil-free state before the caller's
        // framebuffer is rebound.
        AppBootstrap.GetDeviceService().GlDepthMask(true);
        AppBootstrap.GetDeviceService().GlColorMask(true, true, true, true);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
        AppBootstrap.GetDeviceService().GlCullFace(CullFaceMode.Back);
        AppBootstrap.GetDeviceService().GlClearDepth(1f);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        AppBootstrap.GetDeviceService().GlDepthFunc(DepthFunction.Less);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.StencilTest);

        PrintSession.RestoreTransforms();
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, num);
        AppBootstrap.GetDeviceService().GlViewport(array[0], array[1], array[2], array[3]);
        if (PrintSession.GetAppSettings().AntiAliasingInterface != default)
        {
            GlHelper.EnableMultisample();
        }
        AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        return wasInterference || wasInterferenceHole;
    }
    /// <summary>
    /// Returns true if any surface of depthModels lies inside a closed volume of stencilModels,
    /// using increments on front faces and decrements on back faces.
    /// </summary>
    bool RenderPass(int pass, List<StlModel> depthModels, bool depthWithChildren, List<StlModel> stencilModels, bool stencilWithChildren)
    {
        AppBootstrap.GetDeviceService().GlDepthMask(true);
        // Depth is cleared to 0 so that, with the Less test, pixels where no depth model was drawn
        // never pass later and keep stencil 0.
        AppBootstrap.GetDeviceService().GlClearDepth(0f);
        AppBootstrap.GetDeviceService().GlClearColor(0f, 0f, 0f, 0f);
        AppBootstrap.GetDeviceService().GlColorMask(true, true, true, true);
        AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        // With Always, each depth model fragment overwrites the stored depth regardless of order,
        // and color stays unwritten.
        AppBootstrap.GetDeviceService().GlDepthFunc(DepthFunction.Always);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.StencilTest);
        AppBootstrap.GetDeviceService().GlColorMask(false, false, false, false);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
        DrawModels(depthModels, true, depthWithChildren);

        AppBootstrap.GetDeviceService().GlDepthMask(false);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        AppBootstrap.GetDeviceService().GlStencilMask(uint.MaxValue);
        AppBootstrap.GetDeviceService().GlClearStencil(0);
        AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.StencilBufferBit);
        AppBootstrap.GetDeviceService().GlDepthFunc(DepthFunction.Less);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.StencilTest);
        AppBootstrap.GetDeviceService().GlStencilFunc(StencilFunction.Always, 0, 0u);
        // Front faces of stencil models that lie in front of the stored surface increment the
        // stencil, with back faces culled.
        AppBootstrap.GetDeviceService().GlStencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.IncrWrap);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.CullFace);
        AppBootstrap.GetDeviceService().GlCullFace(CullFaceMode.Back);
        DrawModels(stencilModels, false, stencilWithChildren);

        // Back faces in front of the surface decrement it again. A pixel stays nonzero only where
        // a front face is in front of the surface and its back face is not, meaning the surface is
        // inside the volume.
        AppBootstrap.GetDeviceService().GlStencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.DecrWrap);
        AppBootstrap.GetDeviceService().GlCullFace(CullFaceMode.Front);
        DrawModels(stencilModels, false, stencilWithChildren);
        ServiceLocator.ClearCache();

        AppBootstrap.GetDeviceService().GlColorMask(true, true, true, true);
        AppBootstrap.GetDeviceService().GlDepthMask(true);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.StencilTest);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
        // Depth test is off here, so only the stencil decides which pixels of the white plane are
        // written.
        AppBootstrap.GetDeviceService().GlStencilFunc(StencilFunction.Notequal, 0, uint.MaxValue);
        AppBootstrap.GetDeviceService().GlStencilOp(StencilOp.Keep, StencilOp.Keep, StencilOp.Keep);

        AppBootstrap.GetMainForm().Viewport.planeRenderer.Draw(viewSize, viewSize, centerX, centerY, planeZ, SkiaHelpers.ToHsla(SKColors.White), DrawLayer.Overlay);
        AppBootstrap.GetDeviceService().GlReadBuffer(ReadBufferMode.ColorAttachment0);
        AppBootstrap.GetDeviceService().GlReadPixels(0, 0, width, height, PixelFormat.Rgba, PixelType.UnsignedByte, pixels);
        bool wasInterferenced = false;
        // Only the red byte of each pixel is checked, and the loop stops at the first nonzero
        // value.
        for (int i = 0; i < pixels.Length; i += 4)
        {
            if (pixels[i] > 0)
            {
                wasInterferenced = true;
                break;
            }
        }
        return wasInterferenced;
    }
    /// <summary>
    /// Draws each model through its first child's displayed transform, passing immediate on to
    /// ApplyOffset. With withChildren set, StructureModel children draw their BufferedMesh2 meshes
    /// directly, either immediate or through Draw, while other children draw through their own
    /// first child the same way as the model.
    /// </summary>
    void DrawModels(List<StlModel> models, bool immediate, bool withChildren)
    {
        foreach (var stl in models)
        {
            Matrix42 transform = stl.GetChildren().First().GetDisplayedTransform(false);
            ServiceLocator.GetNetworkManager().ApplyOffset(ref transform, immediate);
            stl.GetChildren().First().RenderBuffers();
            ServiceLocator.GetNetworkManager().ResetProgram();
            if (!withChildren)
                continue;

            foreach (SceneObject proxyItem in stl.GetChildren2())
            {
                StructureModel? proxByModel = proxyItem as StructureModel;
                if (proxByModel != null)
                {
                    foreach (FoldableMesh mesh in proxByModel.GetChildren())
                    {
                        BufferedMesh2? proxyMesh = mesh as BufferedMesh2;
                        if (proxyMesh != null)
                        {
                            if (immediate)
                                proxyMesh.RenderImmediate();
                            else
                                proxyMesh.Draw(null, null, null);
                        }
                    }
                    continue;
                }
                transform = proxyItem.GetChildren().First().GetDisplayedTransform(false);
                ServiceLocator.GetNetworkManager().ApplyOffset(ref transform, immediate);
                proxyItem.GetChildren().First().RenderBuffers();
                ServiceLocator.GetNetworkManager().ResetProgram();
            }
        }
    }
    /// <summary>
    /// Deletes the framebuffer and both renderbuffers only if a framebuffer was created.
    /// </summary>
    public void Dispose()
    {
        if (framebuffer != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteFramebuffer(framebuffer);
            AppBootstrap.GetDeviceService().GlDeleteRenderbuffer(depthRenderbuffer);
            AppBootstrap.GetDeviceService().GlDeleteRenderbuffer(colorRenderbuffer);
        }
    }
}
