/*
 * Estimates the support volume of each model on inkjet machines by rendering it top-down into an
 * offscreen floating-point framebuffer and summing the pixels. RecalculateSupport drives the work:
 * it allocates a 1000×1000 target on first use and calls ComputeVolume for each model whose first
 * child is marked supportDirty. Two message-bus handlers mark models dirty again when the layer
 * thickness or bottom-layer count differs from the values used in the last computation.
 * ComputeVolume saves the caller's framebuffer binding and viewport and restores them afterwards.
 */
using System;
using System.Linq;

using MiteZa.objects;

internal sealed class SupportVolumeRenderer : IDisposable
{
    /// <summary>
    /// Holds the RGBA floats read back from the framebuffer, four per pixel, so 1000×1000 gives
    /// 4,000,000 entries.
    /// </summary>
    private float[] pixelBuffer;
    public int Width;
    public int Height;
    public bool IsInitialized;
    /// <summary>
    /// These keep the layer thickness and bottom-layer count used in the last ComputeVolume, and
    /// the handlers compare against them. Both start at 0, so the first nonzero setting triggers
    /// invalidation.
    /// </summary>
    private float lastLayerHeight;
    private int lastBottomLayers;
    private Guid subscriptionId = Guid.NewGuid();
    /// <summary>
    /// A value of -1 means no GL object was created; Dispose checks only framebuffer.
    /// </summary>
    private int framebuffer = -1;
    private int depthRenderbuffer = -1;
    private int colorRenderbuffer = -1;
    /// <summary>
    /// Despite the names, these fields hold the GL error text and framebuffer status from
    /// AllocateBuffers. A non-empty value blocks any further allocation.
    /// </summary>
    public string PrimaryCachePath = string.Empty;
    public string SecondaryCachePath = string.Empty;
    public SupportVolumeRenderer()
    {
        MessageBus.GetInstance().Subscribe<AreasChangedArgs>(OnAreasChanged, subscriptionId);
        // A settings change matters only on inkjet machines with live support volume on, and only
        // when the layer thickness differs from the last one used.
        MessageBus.GetInstance().Subscribe<SettingsChangedMessage>((SettingsChangedMessage message) =>
        {
            if (!PrintSession.GetCurrentMachine().InkjetCalculateLiveSupportVolume)
            {
                return;
            }
            if (PrintSession.GetCurrentMachine().Type != MiteZa.fsettings.MachineType.Inkjet)
            {
                return;
            }
            if (lastLayerHeight != PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm())
            {
                InvalidateSupportVolumes();
            }
        }, subscriptionId);
    }
    private void OnAreasChanged(AreasChangedArgs args)
    {
        if (!PrintSession.GetCurrentMachine().InkjetCalculateLiveSupportVolume)
        {
            return;
        }
        if (PrintSession.GetCurrentMachine().Type != MiteZa.fsettings.MachineType.Inkjet)
        {
            return;
        }

        // Only a change in bottom-layer count relative to the last computation invalidates the
        // volumes.
        if (lastBottomLayers != PrintSession.GetCurrentMachine().InkjetSupportBottomLayers)
        {
            InvalidateSupportVolumes();
        }
    }
    /// <summary>
    /// Marks the first child of each model of kind None as dirty. Nothing is recomputed until
    /// RecalculateSupport runs.
    /// </summary>
    private void InvalidateSupportVolumes()
    {
        using (var enumerator = PrintSession.Models.Where(model => model.GetMode() == ObjectKind.None).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                enumerator.Current.GetChildren().First().supportDirty = true;
            }
        }
    }
    public static void RecalculateSupport(SupportVolumeRenderer renderer)
    {
        // Nothing is computed while the history reports an interaction, and the dirty flags stay
        // set for a later call.
        if (PrintSession.History.IsInteracting)
        {
            return;
        }

        if (renderer == null)
        {
            return;
        }
        if (!PrintSession.GetCurrentMachine().InkjetCalculateLiveSupportVolume)
        {
            return;
        }
        if (PrintSession.GetCurrentMachine().Type != MiteZa.fsettings.MachineType.Inkjet)
        {
            return;
        }
        if (!renderer.IsInitialized)
        {
            // If this allocation fails, IsInitialized stays false and ComputeVolume returns false
            // for every model.
            renderer.AllocateBuffers(1000, 1000);
        }
        int updatedCount = 0;
        using (var enumerator = PrintSession.Models.Where(model => model.GetMode() == ObjectKind.None).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                StlModel model = enumerator.Current;
                if (model.GetChildren().First().supportDirty)
                {
                    if (renderer.ComputeVolume(model))
                    {
                        updatedCount++;
                    }
                }
            }
        }
        // Model counts refresh only when at least one volume was recomputed.
        if (updatedCount > 0)
        {
            PrintSession.UpdateModelCounts();
        }
    }
    public bool HasCachePaths()
    {
        return !string.IsNullOrEmpty(PrimaryCachePath) || !string.IsNullOrEmpty(SecondaryCachePath);
    }
    /// <summary>
    /// Once an earlier allocation has recorded an error, this returns at once, so a failed
    /// allocation is never retried.
    /// </summary>
    public void AllocateBuffers(int width, int height)
    {
        if (HasCachePaths())
        {
            return;
        }
        int previousFramebuffer = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
        // Deletes any previous GL objects before new ones are generated.
        Dispose();
        Width = width;
        Height = height;
        pixelBuffer = new float[Width * Height * 4];
        AppBootstrap.GetDeviceService().GlGenFramebuffers(1, out framebuffer);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out colorRenderbuffer);
        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, colorRenderbuffer);
        // Rgba16f is a float format, so additive blending can accumulate values above 1 instead of
        // clamping them.
        AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Rgba16f, Width, Height);
        AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, RenderbufferTarget.Renderbuffer, colorRenderbuffer);
        AppBootstrap.GetDeviceService().GlGenRenderbuffers(1, out depthRenderbuffer);
        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, depthRenderbuffer);
        AppBootstrap.GetDeviceService().GlRenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.Depth24Stencil8, Width, Height);
        AppBootstrap.GetDeviceService().GlFramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthStencilAttachment, RenderbufferTarget.Renderbuffer, depthRenderbuffer);
        string errorText = string.Empty;
        // A GL error or an incomplete framebuffer is stored in the two path fields. Either one
        // leaves IsInitialized false and logs both texts.
        if (GlHelper.GetError(out errorText))
        {
            PrimaryCachePath = errorText;
        }
        string framebufferStatus = string.Empty;
        if (GlHelper.CheckFramebuffer(framebuffer, out framebufferStatus))
        {
            SecondaryCachePath = framebufferStatus;
        }
        AppBootstrap.GetDeviceService().GlBindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, previousFramebuffer);
        if (!HasCachePaths())
        {
            IsInitialized = true;
            return;
        }
        AppBootstrap.GetLogger().ShowError(StringPool.GetString(313616091) + CoreExtensions.ToStringOrEmpty(PrimaryCachePath) + StringPool.GetString(313760837) + CoreExtensions.ToStringOrEmpty(SecondaryCachePath));
    }
    /// <summary>
    /// Reallocates only when either dimension differs.
    /// </summary>
    public void EnsureSize(int width, int height)
    {
        if (Width != width || Height != height)
        {
            AllocateBuffers(width, height);
        }
    }
    public bool ComputeVolume(StlModel model)
    {
        // Returns false and leaves the cache untouched when the model is clean or the buffers were
        // never allocated.
        if (!model.GetChildren().First().supportDirty)
        {
            return false;
        }
        if (!IsInitialized)
        {
            return false;
        }
        int previousFramebuffer = AppBootstrap.GetDeviceService().GlGetInteger(GetPName.FramebufferBinding);
        int[] viewport = new int[4];
        AppBootstrap.GetDeviceService().GlGetIntegers(GetPName.Viewport, viewport);
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, framebuffer);
        AppBootstrap.GetDeviceService().GlViewport(0, 0, Width, Height);
        AppBootstrap.GetDeviceService().GlClearColor(0, 0, 0, 0);
        AppBootstrap.GetDeviceService().GlClear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        // Multisampling, blending and dithering are turned off so the first pass writes its values
        // unmixed with the cleared target.
        GlHelper.DisableMultisample();
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Dither);
        if (!AppBootstrap.IsCrossPlatform)
        {
            AppBootstrap.GetDeviceService().GlDisable(EnableCap.FramebufferSrgb);
        }
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.CullFace);
        PrintSession.SaveTransforms();
        BoundingBox3 bounds = model.GetBoundingBox();
        // The square view side is the larger of the X and Y extents plus 1%. A 100×50 box gives
        // 101, a pixel size of 0.101 and a pixel area of 0.010201.
        float extent = bounds.Size().VectorX;
        if (bounds.Size().VectorY > extent)
        {
            extent = bounds.Size().VectorY;
        }
        extent *= 1.01f;
        float pixelSize = extent / Width;
        float pixelArea = pixelSize * pixelSize;
        PrintSession.SetAuxTransform(Matrix42.CreateOrthographic(extent, extent, -10000f, 10000f));
        // The camera sits above the box centre at twice its top Z and looks down at its bottom Z,
        // with an orthographic depth range of ±10000.
        PrintSession.SetBaseTransform(Matrix42.LookAt(new Vector32(bounds.Center().Xy(), bounds.GetMax().Z * 2f), new Vector32(bounds.Center().Xy(), bounds.GetMin().Z), Vector32.Front));
        Matrix42 transform = model.GetChildren().First().GetDisplayedTransform(false);
        Matrix42 displayedTransform = model.GetChildren().First().GetDisplayedTransform(true);
        // ApplySnap gets the child's plain and displayed transforms, first with false for the
        // first pass, then with true for the second.
        ServiceLocator.GetDialogManager().ApplySnap(transform, displayedTransform, false);
        model.GetChildren().First().RenderBuffers();
        // The second pass adds onto the first with One/One blending and no depth test, so every
        // overlapping surface contributes.
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.Blend);
        AppBootstrap.GetDeviceService().GlBlendFunc(BlendFactor.One, BlendFactor.One);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.DepthTest);
        ServiceLocator.GetDialogManager().ApplySnap(transform, displayedTransform, true);
        model.GetChildren().First().RenderBuffers();
        AppBootstrap.GetDeviceService().GlReadBuffer(ReadBufferMode.ColorAttachment0);
        AppBootstrap.GetDeviceService().GlReadPixels<float>(0, 0, Width, Height, PixelFormat.Rgba, PixelType.Float, pixelBuffer);
        float volume = 0f;
        int pixelCount = pixelBuffer.Length / 4;
        int coveredPixels = 0;
        // The red channel times the pixel area is summed as volume, and an alpha above 1 marks a
        // pixel as covered for the bottom-layer term.
        for (int i = 0; i < pixelCount; i++)
        {
            volume += pixelBuffer[i * 4] * pixelArea;
            if (pixelBuffer[i * 4 + 3] > 1f)
            {
                coveredPixels++;
            }
        }
        float bottomVolume = 0f;
        lastBottomLayers = PrintSession.GetCurrentMachine().InkjetSupportBottomLayers;
        lastLayerHeight = PrintSession.GetCurrentPrintProfile().GetLayerThicknessMm();
        if (lastBottomLayers != 0)
        {
            // The bottom layers add a slab over the covered pixels: 5 layers × 2000 pixels × 0.01
            // area × 0.05 thickness = 5 units.
            bottomVolume = lastBottomLayers * coveredPixels * pixelArea * lastLayerHeight;
            volume += bottomVolume;
        }
        // GL state is set to fixed values rather than restored from saved ones: standard alpha
        // blending, blending off, depth test and culling on.
        AppBootstrap.GetDeviceService().GlBlendFuncSeparate(BlendFactor.SrcAlpha, BlendFactor.OneMinusSrcAlpha, BlendFactor.Zero, BlendFactor.One);
        AppBootstrap.GetDeviceService().GlDisable(EnableCap.Blend);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.DepthTest);
        AppBootstrap.GetDeviceService().GlEnable(EnableCap.CullFace);
        ServiceLocator.GetDialogManager().ResetProgram();
        PrintSession.RestoreTransforms();
        AppBootstrap.GetDeviceService().GlBindFramebuffer(FramebufferTarget.Framebuffer, previousFramebuffer);
        AppBootstrap.GetDeviceService().GlViewport(viewport[0], viewport[1], viewport[2], viewport[3]);
        // Multisampling is turned back on unless anti-aliasing is switched off in the app
        // settings.
        if (PrintSession.GetAppSettings().AntiAliasingInterface != MiteZa.fsettings.AntiAliasing.off)
        {
            GlHelper.EnableMultisample();
        }
        model.GetChildren().First().SetSurfaceAreaCache(volume);
        return true;
    }
    /// <summary>
    /// Deletes the framebuffer and both renderbuffers when a framebuffer was generated.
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
