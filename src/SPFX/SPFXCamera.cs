/*
 * Camera-side glue for the SPFX effect system, in a plain and an extended form, plus an instance
 * component. SPFXCamera asks SPFXSystem to draw its layer table right after the camera renders.
 * SPFXCameraEx redirects the camera into its own screen-sized color and depth render textures in
 * OnPreRender. In OnPostRender it draws its before and after layer groups there, passing optional
 * copies of color and depth as native texture pointers, then restores the previous targets and
 * blits the result back. Both register as billboard cameras with SPFXSystem when asked.
 */
namespace SPFX
{
    using UnityEngine;

    // カメラの親クラス
    // Isolatedな設定がされているStationの数だけ生成する必要があります
    public class SPFXCamera : MonoBehaviour
    {
        public Light TargetLight; // デプスライト

        public eDebugInfoType DebugInfoType;
        /// <summary>
        /// Passed unchanged to RenderingAll every frame; by default it holds only the
        /// PreTransparent layer.
        /// </summary>
        public eDrawLayer[] DrawLayerTable = new eDrawLayer[]
        {
            eDrawLayer.PreTransparent,
        };

        // ビルボードカメラとして常に扱うか
        private bool RequiredBillboardCamera;
        /// <summary>
        /// Read only in OnEnable, where it is copied into the private flag. A change made while
        /// enabled takes effect at the next enable, and OnDisable pops exactly what OnEnable
        /// pushed.
        /// </summary>
        public bool RequireBillboardCamera;

        // テクスチャをミラー配置する場合にtrue
        public bool ReverseH;

        private Camera RefCamera;

        protected SPFXCamera()
        {
            // nop.
        }

        /// <summary>
        /// Moves the debug view to the previous enum value, stopping at NoDebug. DebugDrawTypeNext
        /// does the reverse, stopping at GeneralParticle.
        /// </summary>
        public void DebugDrawTypePrev()
        {
            if (DebugInfoType != eDebugInfoType.NoDebug)
                --DebugInfoType;
        }

        public void DebugDrawTypeNext()
        {
            if (DebugInfoType != eDebugInfoType.GeneralParticle)
                ++DebugInfoType;
        }

        /// <summary>
        /// Awake runs before OnEnable on the same object, so RefCamera is already set when it is
        /// pushed here.
        /// </summary>
        private void OnEnable()
        {
            RequiredBillboardCamera = RequireBillboardCamera;
            if (RequiredBillboardCamera)
            {
                SPFXSystem.PushBillboardCamera(this.RefCamera);
            }
        }

        private void OnDisable()
        {
            if (RequiredBillboardCamera)
            {
                SPFXSystem.PopBillboardCamera(this.RefCamera);
            }
        }

        private void Awake()
        {
            this.RefCamera = this.gameObject.GetComponent<Camera>();
        }

        private void Start()
        {
            // 自身の並びの一番先頭でないといけない。
            SPFXSystem.Initialize();
        }

        /// <summary>
        /// Runs after this camera has rendered, so effects draw over the finished image. It passes
        /// zero for both native texture slots and false for projection mapping.
        /// </summary>
        private void OnPostRender()
        {
            // 全レイヤー一括描画
            SPFXSystem.RenderingAll(
                this.RefCamera,
                TargetLight,
                System.IntPtr.Zero,
                System.IntPtr.Zero,
                ReverseH,
                this.DrawLayerTable,
                this.DebugInfoType
                , false
            );
        }
    }


    // エクステンド版カメラの親クラス
    // Isolatedな設定がされているStationの数だけ生成する必要があります
    public class SPFXCameraEx : MonoBehaviour
    {


        public Light TargetLight; //デプスライト

        public eDebugInfoType DebugInfoType;

        // ビルボードカメラとして常に扱うか
        private bool RequiredBillboardCamera;
        public bool RequireBillboardCamera;

        // テクスチャをミラー配置する場合にtrue
        public bool ReverseH;

        /// <summary>
        /// These switches are read when the render textures are built and each frame. In Start,
        /// EnableProjectionMap also forces EnableDepthbufferFx on.
        /// </summary>
        public bool EnableFramebufferFx;
        public bool EnableDepthbufferFx;
        public bool EnableProjectionMap;

        // RenderTextureをプロファイルに応じた最大解像度に収めます（例：2048）
        public int RTMaxResolution = -1;

        /// <summary>
        /// ColorCopyMaterial serves both the half-size FramebufferFx copy and the final blit back
        /// to the saved target. DepthCopyMaterial is used only for the depth copy.
        /// </summary>
        public Material ColorCopyMaterial;
        public Material DepthCopyMaterial;

        /// <summary>
        /// Drawn first. When DrawLayersAfter is empty these are the only layers, and they also
        /// carry the debug view.
        /// </summary>
        public eDrawLayer[] DrawLayersBefore = new eDrawLayer[]
        {
            eDrawLayer.PreTransparent,
        };

        /// <summary>
        /// Empty by default, which skips the second pass and the color copy entirely.
        /// </summary>
        public eDrawLayer[] DrawLayersAfter = new eDrawLayer[]
        {
        };

        // Depthバッファをコピーして使用するか
        private bool EnableDepthBufferCopy;

        private Camera RefCamera;
        private RenderTexture ColorBufferTex;
        private RenderTexture DepthBufferTex;
        private RenderTexture ColorCopyBufferTex;
        private RenderTexture DepthCopyBufferTex;
        /// <summary>
        /// Targets that were active before this camera took over; they are restored at the end of
        /// OnPostRender.
        /// </summary>
        private RenderBuffer BackupRT_Color;
        private RenderBuffer BackupRT_Depth;



        /// <summary>
        /// A value of -1 marks the textures as stale, so the next OnPreRender rebuilds them
        /// whatever the screen size.
        /// </summary>
        private int ActiveRT_SizeX = -1;
        private int ActiveRT_SizeY = -1;
        /// <summary>
        /// The native handles given to SPFXSystem. The color handle is set only with FramebufferFx.
        /// The depth handle points at the half-size copy when the copy is on, and otherwise at the
        /// full depth texture.
        /// </summary>
        private System.IntPtr m_ColorTexPtr = System.IntPtr.Zero;
        private System.IntPtr m_DepthTexPtr = System.IntPtr.Zero;

        public void DebugDrawTypePrev()
        {
            if (DebugInfoType != eDebugInfoType.NoDebug)
                --DebugInfoType;
        }

        public void DebugDrawTypeNext()
        {
            if (DebugInfoType != eDebugInfoType.GeneralParticle)
                ++DebugInfoType;
        }

        protected SPFXCameraEx()
        {
            // nop.
        }

        private void Awake()
        {
            RefCamera = this.gameObject.GetComponent<Camera>();
        }

        // Use this for initialization
        private void Start()
        {
            // プロジェクション有の時、プロジェクション時のバッファ格納先も有効にします。
            if (EnableProjectionMap) { EnableDepthbufferFx = EnableProjectionMap; }

            // Depthバッファ取得用のバッファが必要かどうか。
            //  - DynamicColor機能
            //  - Projection機能
            if (EnableDepthbufferFx)
            {
                //  - iPhoneのOpenGLESではDepthを直接取得できないため、コピーして使用する
                var platform = Application.platform;
                // Only iPhone builds on OpenGL ES 2 or 3 turn on the depth copy; everywhere else
                // the effects read DepthBufferTex directly.
                var SPComputeWorkaround = false;
                if (platform == RuntimePlatform.IPhonePlayer)
                {
                    switch (SystemInfo.graphicsDeviceType)
                    {
                        case UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2:
                        case UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3:
                            SPComputeWorkaround = true;
                            break;
                    }
                }
                if (SPComputeWorkaround)
                {
                    EnableDepthBufferCopy = true;
                }
            }

            // 自身の並びの一番先頭でないといけない。次がUnityGUI関連らしい。。
            SPFX.SPFXSystem.Initialize();
        }

        // Use this for initialization
        private void OnEnable()
        {
            // A rebuild is forced on every enable. The first rebuild happens in OnPreRender, after
            // Start has already decided EnableDepthBufferCopy.
            ActiveRT_SizeX = -1;
            ActiveRT_SizeY = -1;

            RequiredBillboardCamera = RequireBillboardCamera;
            if (RequiredBillboardCamera)
            {
                SPFXSystem.PushBillboardCamera(this.RefCamera);
            }
        }

        private void OnDisable()
        {
            ActiveRT_SizeX = -1;
            ActiveRT_SizeY = -1;

            if (RequiredBillboardCamera)
            {
                SPFXSystem.PopBillboardCamera(this.RefCamera);
            }
        }

        // Called before rendering all camera
        private void OnPreRender()
        {
            // Rebuilds on the first frame and whenever the resolution changes, for example when
            // rotating 1920x1080 to 1080x1920.
            if (ActiveRT_SizeX != Screen.width || ActiveRT_SizeY != Screen.height)
            {
                ActiveRT_SizeX = Screen.width;
                ActiveRT_SizeY = Screen.height;

                RefreshRenderTextures();
            }

            // 下記の処理は、Blit後に元の状態に戻り、次のカメラのBlitに正常に影響出来る状態に戻します。
            BackupRT_Color = Graphics.activeColorBuffer;
            BackupRT_Depth = Graphics.activeDepthBuffer;


            // From here on, the camera renders color into ColorBufferTex and depth into
            // DepthBufferTex, which the effects then read.
            RefCamera.SetTargetBuffers(ColorBufferTex.colorBuffer, DepthBufferTex.depthBuffer);
        }

        // Called after rendering
        private void OnPostRender()
        {
            if (EnableDepthBufferCopy)
            {
                // Copies depth into the half-size float texture. Blit changes the active target,
                // so the camera's own buffers are bound again before drawing effects.
                Graphics.Blit(DepthBufferTex, DepthCopyBufferTex, DepthCopyMaterial);
                Graphics.SetRenderTarget(ColorBufferTex.colorBuffer, DepthBufferTex.depthBuffer);
            }
            
            // 全レイヤー描画：マテリアルソート・下方向
            if (DrawLayersBefore.Length > 0)
            {
                // When an after pass exists, the debug view is suppressed here so the last pass
                // draws it once. This pass gets depth but no color pointer.
                SPFXSystem.RenderingAll(this.RefCamera, TargetLight, System.IntPtr.Zero, m_DepthTexPtr, ReverseH, DrawLayersBefore,
                    (DrawLayersAfter.Length > 0) ? eDebugInfoType.NoDebug : DebugInfoType,
                    EnableProjectionMap);
            }

            if (DrawLayersAfter.Length > 0)
            {
                //　FramebufferFxがtrueだったら、ColorBufferをコピー。
                if (EnableFramebufferFx)
                {
                    // Snapshots the color drawn so far, including the first layer group, into the
                    // half-size copy that the after layers receive through m_ColorTexPtr. Targets
                    // are rebound again because Blit changed them.
                    Graphics.Blit(this.ColorBufferTex, this.ColorCopyBufferTex, ColorCopyMaterial);
                    Graphics.SetRenderTarget(ColorBufferTex.colorBuffer, DepthBufferTex.depthBuffer);
                }

                SPFXSystem.RenderingAll(this.RefCamera, TargetLight, m_ColorTexPtr, m_DepthTexPtr, ReverseH, DrawLayersAfter, this.DebugInfoType,
                    EnableProjectionMap);
            }

            // Points the camera back at the earlier targets; OnPreRender redirects it again on the
            // next frame.
            RefCamera.SetTargetBuffers(BackupRT_Color, BackupRT_Depth);



            // エフェクトの、全配置終了時にColorBufferに、最終的な結果をコピー。
            // DepthBufferの書き込みに影響がでないようにActiveRenderTextureも変更する
            Graphics.SetRenderTarget(BackupRT_Color, BackupRT_Depth);
            // This two-argument Blit writes to the target set just above. It copies the composited
            // image through ColorCopyMaterial and stretches it when RTMaxResolution shrank the
            // textures.
            Graphics.Blit(this.ColorBufferTex, this.ColorCopyMaterial);

        }

        // 画面サイズ変動の対応が必要、なので、カメラに持たせる
        private void RefreshRenderTextures()
        {
            var sptWid = ActiveRT_SizeX;
            var sptHig = ActiveRT_SizeY;

            // 解像度が収まるように縮小します。
            if (RTMaxResolution > 0)
            {
                // 大きい方を基準にします。
                var screenLonger = System.Math.Max(sptWid, sptHig);
                // Example with RTMaxResolution 2048 on a 2560x1440 screen: the longer side is
                // 2560, so width is 2560*2048/2560 = 2048 and height is 1440*2048/2560 = 1152,
                // using integer division. A smaller screen is scaled up, so 1280x720 also becomes
                // 2048x1152.
                sptWid = sptWid * RTMaxResolution / screenLonger;
                sptHig = sptHig * RTMaxResolution / screenLonger;
            }

            // サイズが途中で変わったらRenderTextureを作り直す必要があるのでリリース
            if (ColorBufferTex != null) { ColorBufferTex.Release(); }
            if (DepthBufferTex != null) { DepthBufferTex.Release(); }
            if (ColorCopyBufferTex != null) { ColorCopyBufferTex.Release(); }
            if (DepthCopyBufferTex != null) { DepthCopyBufferTex.Release(); }

            ColorBufferTex = null;
            DepthBufferTex = null;
            ColorCopyBufferTex = null;
            DepthCopyBufferTex = null;

            // 描画対象としてレンダリングされるテクスチャ
            ColorBufferTex = new RenderTexture(sptWid, sptHig, 0, RenderTextureFormat.ARGB32);
            // The color texture has no depth bits, because depth lives in DepthBufferTex and the
            // two are bound together as the camera target.
            ColorBufferTex.Create();
            ColorBufferTex.filterMode = FilterMode.Bilinear;

            // A 24-bit depth texture. Its depthBuffer is the camera's depth target, and its native
            // pointer is the depth input when no copy is made.
            DepthBufferTex = new RenderTexture(sptWid, sptHig, 24, RenderTextureFormat.Depth);
            DepthBufferTex.Create();
            DepthBufferTex.filterMode = FilterMode.Point;

            // 描画対象をColorBufferに、Depthの情報取得をDepthBufferから取得。


            // FramebufferFx用に縮小したデータを格納
            if (EnableFramebufferFx)
            {
                // サイズを縮小
                ColorCopyBufferTex = new RenderTexture(sptWid / 2, sptHig / 2, 0, RenderTextureFormat.ARGB32);
                // Half resolution on each axis, so 2048x1152 gives 1024x576; odd sizes round down.
                ColorCopyBufferTex.Create();
                ColorCopyBufferTex.filterMode = FilterMode.Bilinear;

            }
            if (EnableDepthBufferCopy)
            {
                // Uses RHalf by default and RFloat where the device supports it.
                RenderTextureFormat depthbufferFmt = RenderTextureFormat.RHalf;
                {
                    // RFloatが使える場合はそちらを使用します。
                    if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RFloat))
                    {
                        depthbufferFmt = RenderTextureFormat.RFloat;
                    }
                }
                // Half size like the color copy, with no depth bits, since it stores depth as a
                // color value.
                DepthCopyBufferTex = new RenderTexture(sptWid / 2, sptHig / 2, 0, depthbufferFmt);

                DepthCopyBufferTex.Create();
                DepthCopyBufferTex.filterMode = FilterMode.Point;
            }

            if (EnableFramebufferFx)
            {
                // Pointers are read again after every rebuild because the textures behind them are
                // new objects.
                m_ColorTexPtr = ColorCopyBufferTex.GetNativeTexturePtr();
            }
            if (EnableDepthBufferCopy)
            {
                m_DepthTexPtr = DepthCopyBufferTex.GetNativeTexturePtr();
            }
            else
            {
                m_DepthTexPtr = DepthBufferTex.GetNativeTexturePtr();
            }
        }
    }




    /// <summary>
    /// Each private Unity message here calls the matching base method, so the base class's
    /// lifecycle logic runs through this component.
    /// </summary>
    public class SPFXInstance : SPFXInstanceBase
    {
        protected SPFXInstance()
        {
            // nop.
        }

        #region MonoBehaviour

        private void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            base.Start();
        }

        private void OnEnable()
        {
            base.OnEnable();
        }

        private void OnDisable()
        {
            base.OnDisable();
        }

        private void OnDestroy()
        {
            base.OnDestroy();
        }

        private void Update()
        {
            base.Update();
        }
        #endregion
    }
}
