/*
 * Renders a custom shadow map for the two battle characters and feeds it to stage renderers that
 * opt in. Start creates a disabled off-screen camera and a square render texture, and collects
 * receivers under STG_CENTER. CreateCharacterData runs on appear, win and battle start, and caches
 * each character's LOD renderers. Each Update fits a box around the visible characters and their
 * ground shadow, builds a light view and fit matrix, and publishes them globally and on each
 * receiver. PreRenderCallback renders into the texture with a replacement shader. Update does
 * nothing until character 0's data exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalviDor.ElbeTo
{
    public class CastShadow : MonoBehaviour
    {
        /// <summary>
        /// Created in Start and kept disabled. It renders only through RenderWithShader in
        /// PreRenderCallback.
        /// </summary>
        Camera m_lightCamera;
        /// <summary>
        /// Shadow map target, bound to the light camera and set as _ShadowTex on each receiver.
        /// </summary>
        RenderTexture m_renderTexture;
        [SerializeField]
        public Shader m_shader;
        [SerializeField]
        float m_shadowAlpha = 0.5f;

        /// <summary>
        /// World to fitted light space, given to receivers as _ShadowMatrix.
        /// </summary>
        Matrix4x4 m_receiveMatrix;
        /// <summary>
        /// Same as m_receiveMatrix but with the projection adjusted by GL.GetGPUProjectionMatrix
        /// for rendering into a texture. Published globally as _CastShadowMatrix.
        /// </summary>
        Matrix4x4 m_castMatrix;

        /// <summary>
        /// Renderers under STG_CENTER with at least one shared material that has _RECEIVE_SHADOW
        /// enabled. Each renderer is listed at most once.
        /// </summary>
        List<Renderer> m_receivers = new List<Renderer>();
        /// <summary>
        /// Rebuilt by ComputeBoundingBox each frame from the renderers of visible LOD levels.
        /// </summary>
        List<Renderer> m_casters = new List<Renderer>();

        /// <summary>
        /// Cached per character: the model root, its LODGroup and LODs, and the non-null renderers
        /// of each LOD level, indexed like m_lods.
        /// </summary>
        class CharacterData
        {
            public string m_name;
            public GameObject m_topObject;
            public LODGroup m_lodGroup;
            public LOD[] m_lods;

            public List<Renderer>[] m_renderers;
        }
        /// <summary>
        /// Two slots, filled for indices 0 and 1 as returned by getCharaModel.
        /// </summary>
        CharacterData[] m_character = new CharacterData[2];

        /// <summary>
        /// Width and height of the shadow map and the light camera's pixel rect.
        /// </summary>
        readonly int m_shadowmapSize = 512;

        void Start()
        {
            var obj = new GameObject("Shadow Cast Camera");
            obj.transform.position = transform.position;
            obj.transform.rotation = transform.rotation;
            m_lightCamera = obj.AddComponent<Camera>();
            m_lightCamera.backgroundColor = Color.black;
            m_lightCamera.clearFlags = CameraClearFlags.SolidColor;
            m_lightCamera.orthographic = false;
            //画像サイズ
            m_lightCamera.pixelRect = new Rect(0, 0, m_shadowmapSize, m_shadowmapSize);
            m_lightCamera.rect = new Rect(0, 0, 1, 1);
            m_lightCamera.ResetAspect();
            // Renders layer 10 only.
            m_lightCamera.cullingMask = 1 << 10;
            // Disabled, so Unity never renders it on its own.
            m_lightCamera.enabled = false;

            RenderTextureFormat rtFormat = RenderTextureFormat.Default;
            bool supportsShadows = SystemInfo.supportsRawShadowDepthSampling;

            // Prefers a depth texture, which needs only a depth clear. The colour fallbacks RHalf,
            // R8 and ARGB32 clear to solid black. If none is supported, the Default format stays.
            if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth))
            {
                m_lightCamera.clearFlags = CameraClearFlags.Depth;
                rtFormat = RenderTextureFormat.Depth;

            }
            else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RHalf))
            {
                m_lightCamera.clearFlags = CameraClearFlags.SolidColor;
                rtFormat = RenderTextureFormat.RHalf;
            }
            else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
            {
                m_lightCamera.clearFlags = CameraClearFlags.SolidColor;
                rtFormat = RenderTextureFormat.R8;
            }
            else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32))
            {
                m_lightCamera.clearFlags = CameraClearFlags.SolidColor;
                rtFormat = RenderTextureFormat.ARGB32;
            }

            m_renderTexture = new RenderTexture(m_shadowmapSize, m_shadowmapSize, 16, rtFormat);
            var success = m_renderTexture.Create();

            m_lightCamera.targetTexture = m_renderTexture;

            m_castMatrix = Matrix4x4.identity;
            m_receiveMatrix = Matrix4x4.identity;

            var go = GameObject.Find("STG_CENTER");
            var rs = go.GetComponentsInChildren<Renderer>();
            m_receivers.Clear();
            // The break stops after the first matching material, so a renderer with several
            // flagged materials is added once.
            foreach (var r in rs)
            {
                foreach (var m in r.sharedMaterials)
                {
                    if (m && m.IsKeywordEnabled("_RECEIVE_SHADOW"))
                    {
                        m_receivers.Add(r);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both slots from scratch on every call, replacing earlier data.
        /// </summary>
        void CreateCharacterData()
        {
            for (var i = 0; i < 2; ++i)
            {
                var topObject = BCInterfaceUnity.GetInstance().getCharaModel(i);
                var cd = new CharacterData();
                cd.m_name = topObject.name;
                cd.m_topObject = topObject;

                //lod
                cd.m_lodGroup = topObject.GetComponentInChildren<LODGroup>();
                // The model needs a LODGroup in its children, since its LODs are read directly.
                cd.m_lods = cd.m_lodGroup.GetLODs();

                //各lodのrenderer取得
                cd.m_renderers = new List<Renderer>[cd.m_lods.Length];
                for (var l = 0; l < cd.m_lods.Length; ++l)
                {
                    cd.m_renderers[l] = new List<Renderer>();
                    foreach (var renderer in cd.m_lods[l].renderers)
                    {
                        // LOD entries can hold empty renderer slots. Skipping them keeps the later
                        // bounds loops free of null checks.
                        if (renderer == null) continue;
                        cd.m_renderers[l].Add(renderer);
                    }
                }
                //丸影
                {
                    var path = "MODEL_00/BODY_SCALE__group/BASE/Maru_kage_kun";
                    var marukage = topObject.transform.Find(path);
                    if (marukage)
                    {
                        // Hides this child, if present, so it does not draw alongside the rendered
                        // shadow.
                        marukage.gameObject.SetActive(false);
                    }
                    m_character[i] = cd;
                }
            }
        }

        public void CharacterAppear(string characterId)
        {
            //これを呼んでる時点では取得してくるアバターがまだ一体だけの場合がある
            CreateCharacterData();
        }

        public void CharacterWin(string characterId)
        {
            CreateCharacterData();
        }

        public void StartBattle()
        {
            CreateCharacterData();
        }

        void Update()
        {
            var viewCamera = Camera.main;
            if (viewCamera == null) return;

            if (m_lightCamera == null) return;

            if (m_character[0] == null) return;

            var topObject = m_character[0].m_topObject;
            if (topObject == null) return;


            // 変形マトリクスを、シャドウ描画用テクスチャに描画された時の各ピクセルの場所からワールド座標を求めるのに使う
            var bounds = ComputeBoundingBox();
            ComputeUniformSMMatrix(viewCamera, bounds);

            //glslshader用
            Shader.SetGlobalMatrix("_CastShadowMatrix", m_castMatrix);

            // Recreates the texture if its contents were lost, before it is handed to receivers.
            if (!m_renderTexture.IsCreated()) m_renderTexture.Create();

            //propertyBlockに算出したものを渡してやる
            var pb = new MaterialPropertyBlock();
            foreach (var renderer in m_receivers)
            {
                // Reads the renderer's existing block first, so values set elsewhere survive and
                // only these three are overwritten.
                renderer.GetPropertyBlock(pb);
                pb.SetTexture("_ShadowTex", m_renderTexture);
                pb.SetMatrix("_ShadowMatrix", m_receiveMatrix);
                pb.SetFloat("_ShadowAlpha", m_shadowAlpha);
                renderer.SetPropertyBlock(pb);
            }
        }

        public void PreRenderCallback(Camera cam)
        {
            m_lightCamera.targetTexture = m_renderTexture;
            // The "RenderType" tag selects, per object, which subshader of m_shader draws it.
            m_lightCamera.RenderWithShader(m_shader, "RenderType");
        }

        /// <summary>
        /// Returns the union over active characters of their visible renderers' bounds, each
        /// widened and stretched down to where its centre's shadow lands on the y = 0 plane. It
        /// returns a zero-size box at the origin when no character is active.
        /// </summary>
        Bounds ComputeBoundingBox()
        {
            m_casters.Clear();

            var allBounds = new Bounds();
            for (var c = 0; c < 2; ++c)
            {
                var data = m_character[c];
                if (data.m_topObject.activeSelf == false) continue;
                var bounds = new Bounds();
                foreach (var lod in data.m_renderers)
                {
                    // Only a LOD level whose first renderer is visible contributes, which in
                    // practice selects the level currently drawn.
                    if (lod.Count == 0 || lod[0].isVisible == false) continue;

                    foreach (var r in lod)
                    {
                        // A new Bounds is a zero-size box at the origin, so zero size marks it
                        // empty. Encapsulating into it would pull in the origin.
                        if (bounds.size == Vector3.zero)
                            bounds = r.bounds;
                        else
                            bounds.Encapsulate(r.bounds);
                        m_casters.Add(r);
                    }
                }


                //normalを適当に広げる（ほんとは方向と量計算する必要があるが）
                bounds.Expand(new Vector3(1.5f, 1.0f, 1.0f));


                //+y軸平面とライトベクトルの交点を求める
                var dir = transform.forward;
                var pos = bounds.center;
                var yPlaneVec = Vector3.up; //法線
                // Solves center.y + t·dir.y = 0. With center (0,1,0) and dir (0,-0.6,0.8), t =
                // 1.667 and shadowPos = (0,0,1.333).
                var t = -Vector3.Dot(yPlaneVec, pos) / Vector3.Dot(yPlaneVec, dir);
                var shadowPos = pos + dir * t; //影になる位置

                var newSize = new Vector3(bounds.size.x, 0.1f, bounds.size.z);
                // A thin slab with the box's x/z footprint at the shadow point pulls the ground
                // shadow area into the box.
                bounds.Encapsulate(new Bounds(shadowPos, newSize));

                if (allBounds.size == Vector3.zero)
                    allBounds = bounds;
                else allBounds.Encapsulate(bounds);
            }

            return allBounds;
        }

        /// <summary>
        /// Builds an orthographic shadow projection that fits the box tightly, viewed along the
        /// light from the box's top.
        /// </summary>
        void ComputeUniformSMMatrix(Camera viewCamera, Bounds bounds)
        {
            //(近接pointを原点とした）light vector正面を看る
            var viewDir = viewCamera.transform.forward;
            var lightDir = transform.forward;

            {
                var closestPoint = lightDir;
                var pos = bounds.center;
                var yPlaneVec = Vector3.up; //法線
                // The result is t = (max.y − center.y) / lightDir.y, so eyePos lies on the box's
                // top plane on the light line through the centre. With center.y 1, max.y 2 and
                // lightDir (0,-0.6,0.8), t = -1.667 and eyePos = (0,2,-1.333).
                var t = -(Vector3.Dot(yPlaneVec, pos) - Vector3.Dot(yPlaneVec, bounds.max)) / Vector3.Dot(yPlaneVec, closestPoint);
                var eyePos = pos + closestPoint * t; //影になる位置
                var up = ComputeLightSpaceUp(viewDir, lightDir);
                var wimMat = ComputeLookAt(eyePos, bounds.center, up);

                //各軸成分の最大最小をおおまかに計算
                var wimbounds = TransformBounds(bounds, wimMat);

                //wim行列で描画されるシーンにフィットした正射影行列を求める
                var fitMat = ComputeFitMatrix(wimbounds.min, wimbounds.max);

                // シャドウマップの描画内容に基づく最大最小値から射影行列を作成する
                m_lightCamera.nearClipPlane = wimbounds.min.z;
                m_lightCamera.farClipPlane = wimbounds.max.z;
                m_lightCamera.transform.position = eyePos; // Very important for culling!
                // Rotation comes from the view camera. Rendering uses the explicit view and
                // projection matrices set next.
                m_lightCamera.transform.rotation = viewCamera.transform.rotation;
                m_lightCamera.orthographic = true;
                m_lightCamera.useOcclusionCulling = false;
                m_lightCamera.worldToCameraMatrix = wimMat;
                m_lightCamera.projectionMatrix = fitMat;

                // The receiver matrix maps world points into the fitted [-1,1] box.
                m_receiveMatrix = (fitMat * wimMat);
                m_castMatrix = GL.GetGPUProjectionMatrix(fitMat, true) * wimMat;

            }
        }

        /// <summary>
        /// Perspective variant that warps along light-space y. It takes the near plane from the
        /// angle between view and light and the box's y extent, then fits the warped box into
        /// [-1,1].
        /// </summary>
        void ComputeLSPSMMatrix(Camera viewCamera, Bounds bounds)
        {
            //viewCamera~lightVectorの角度を求める
            var viewDir = viewCamera.transform.forward;
            var lightDir = transform.forward;
            var viewPos = viewCamera.transform.position;

            //視野方向に対するライト方向の角度を求める
            var cosVal = Vector3.Dot(viewDir, lightDir);
            // Sine of the angle between view and light. It is 1 when they are perpendicular.
            var sinVal = Mathf.Sqrt(1.0f - (cosVal * cosVal));

            //求めたsin値をもって、視点と水平に見える位置をさだめる(blurPosition)
            //視野を回転させて、正射影として計算する
            //up vector

            var up = ComputeLightSpaceUp(viewDir, lightDir);
            var lightSpaceMat = ComputeLookAt(viewPos, viewPos + lightDir, up);
            var wimbounds = TransformBounds(bounds, lightSpaceMat);

            var sinVal2 = 1.0f / sinVal;
            var near = sinVal2 * viewCamera.nearClipPlane; //ライトに対し垂直な面であると仮定してみる
            var model_sin = Mathf.Abs(wimbounds.max.y - wimbounds.min.y); //AABB法線がベクトルに制約があるので厳密ではない

            var p = -near;
            var q = -(near + (model_sin * sinVal));

            // For example, near clip 0.3, sin 1 and a y extent of 2 give p = -0.3 and q = -2.3.
            // Then n = 2/(√7.667 − 1) ≈ 1.131 and f ≈ 3.131.
            var n = model_sin / (Mathf.Sqrt(q / p) - 1.0f);
            var f = n + model_sin;

            // Moves the light origin back along light-space up by n minus the view near clip,
            // about 0.831 in the example above.
            var lightPosition = viewPos - (up * (n - viewCamera.nearClipPlane));
            lightSpaceMat = ComputeLookAt(lightPosition, lightPosition + lightDir, up);

            //shadow model
            var LiSPSM = ComputePerspectiveY(n, f);
            var wimMat = LiSPSM * lightSpaceMat;

            var wimbounds2 = TransformBounds(bounds, wimMat);
            var dresetMat = ComputeFitMatrix(wimbounds2.min, wimbounds2.max);

            // The fit is applied after the warp, so the final projection maps the warped box to
            // [-1,1].
            wimMat = dresetMat * LiSPSM;
            var texMat = wimMat * lightSpaceMat;

            m_lightCamera.nearClipPlane = n;
            m_lightCamera.farClipPlane = f;
            m_lightCamera.transform.position = lightPosition; // Very important for culling!
            m_lightCamera.transform.rotation = viewCamera.transform.rotation;
            m_lightCamera.orthographic = false;
            m_lightCamera.useOcclusionCulling = false;
            m_lightCamera.worldToCameraMatrix = lightSpaceMat;
            m_lightCamera.projectionMatrix = wimMat;

            m_receiveMatrix = texMat;
            m_castMatrix = GL.GetGPUProjectionMatrix(texMat, true);
        }

        /// <summary>
        /// Returns the unit vector perpendicular to the light that lies in the plane of light and
        /// view. When the two are parallel the cross product is zero and normalized returns
        /// Vector3.zero.
        /// </summary>
        Vector3 ComputeLightSpaceUp(Vector3 viewVector, Vector3 lightVector)
        {
            //ライト空間の上方向
            var xaxis = Vector3.Cross(lightVector, viewVector);
            xaxis = xaxis.normalized;
            var yaxis = Vector3.Cross(xaxis, lightVector);
            yaxis = yaxis.normalized;
            return yaxis;
        }

        /// <summary>
        /// View matrix with rows z, y and −light and translation −eyePos in that basis, built from
        /// the same up construction.
        /// </summary>
        Matrix4x4 ComputeLightSpaceWimm(Vector3 eyePos, Vector3 lightVector, Vector3 viewVector)
        {
            var xaxis = Vector3.Cross(lightVector, viewVector);
            xaxis = xaxis.normalized;
            var yaxis = Vector3.Cross(xaxis, lightVector);
            yaxis = yaxis.normalized;

            var zaxis = Vector3.Cross(lightVector, yaxis);
            zaxis = zaxis.normalized;

            var m = Matrix4x4.identity;
            m.SetRow(0, zaxis);
            m.SetRow(1, yaxis);
            m.SetRow(2, -lightVector);
            m.SetColumn(3, new Vector4(Vector3.Dot(zaxis, -eyePos), Vector3.Dot(yaxis, -eyePos), Vector3.Dot(-lightVector, -eyePos), 1.0f));

            return m;
        }


        /// <summary>
        /// Uses MultiplyPoint, which includes the perspective divide. Starting from the first
        /// corner with a tiny size avoids the origin problem of an empty Bounds.
        /// </summary>
        Bounds TransformBounds(Bounds bounds, Matrix4x4 matrix)
        {
            var vertices = GetPointsFromBounds(bounds);
            var vertexCount = vertices.Length;
            var transformed = new Vector3[vertexCount];

            for (var i = 0; i < vertexCount; i++)
            {
                transformed[i] = matrix.MultiplyPoint(vertices[i]);
            }
            var newbounds = new Bounds(transformed[0], new Vector3(Mathf.Epsilon, Mathf.Epsilon, Mathf.Epsilon));
            foreach (var vertex in transformed)
            {
                newbounds.Encapsulate(vertex);
            }
            return newbounds;
        }

        /// <summary>
        /// Perspective along y with w = y, leaving x and z unchanged.
        /// </summary>
        Matrix4x4 ComputeLightProjectionWimm(float near, float far)
        {
            //wimでdepthバッファの精度向上をやってみる
            //wim light projection
            var pm = Matrix4x4.zero;
            pm.SetRow(0, new Vector4(1.0f, 0.0f, 0.0f, 0.0f));
            pm.SetRow(1, new Vector4(0.0f, (far + near) / (far - near), 0.0f, -2.0f * far * near / (far - near)));
            pm.SetRow(2, new Vector4(0.0f, 0.0f, 1.0f, 0.0f));
            pm.SetRow(3, new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
            return pm;
        }

        /// <summary>
        /// Camera space looks down −z. The z axis points from target to eye, and the last column
        /// holds the translation into camera space.
        /// </summary>
        Matrix4x4 ComputeLookAt(Vector3 eyePos, Vector3 target, Vector3 up)
        {
            var mag = (target - eyePos);
            var zaxis = -mag;
            zaxis = zaxis.normalized;
            var xaxis = Vector3.Cross(up, zaxis);
            xaxis = xaxis.normalized;
            var yaxis = Vector3.Cross(zaxis, xaxis);
            zaxis = zaxis.normalized;

            var m = Matrix4x4.identity;
            m.SetRow(0, xaxis);
            m.SetRow(1, yaxis);
            m.SetRow(2, zaxis);
            m.SetColumn(3, new Vector4(-Vector3.Dot(xaxis, eyePos), -Vector3.Dot(yaxis, eyePos), -Vector3.Dot(zaxis, eyePos), 1));

            return m;
        }

        /// <summary>
        /// Looks along +z toward the target, with x = z × up.
        /// </summary>
        Matrix4x4 ComputeLookAtLH(Vector3 eyePos, Vector3 target, Vector3 up)
        {
            var zaxis = target - eyePos;
            zaxis = zaxis.normalized;
            var xaxis = Vector3.Cross(zaxis, up);
            xaxis = xaxis.normalized;
            var yaxis = Vector3.Cross(xaxis, zaxis);
            yaxis = yaxis.normalized;

            var m = Matrix4x4.identity;
            m.SetRow(0, xaxis);
            m.SetRow(1, yaxis);
            m.SetRow(2, zaxis);
            m.SetColumn(3, new Vector4(-Vector3.Dot(xaxis, eyePos), -Vector3.Dot(yaxis, eyePos), -Vector3.Dot(zaxis, eyePos), 1));

            return m;
        }

        /// <summary>
        /// Perspective along y with w = y. For n 1 and f 3, y = −1 maps to 1 and y = −3 maps to −1
        /// after the divide.
        /// </summary>
        Matrix4x4 ComputePerspectiveY(float near, float far)
        {
            var pm = Matrix4x4.identity;
            pm.SetRow(0, new Vector4(1.0f, 0.0f, 0.0f, 0.0f));
            pm.SetRow(1, new Vector4(0.0f, (far + near) / (near - far), 0.0f, 2.0f * far * near / (near - far)));
            pm.SetRow(2, new Vector4(0.0f, 0.0f, 1.0f, 0.0f));
            pm.SetRow(3, new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
            return pm;
        }

        /// <summary>
        /// Scales and offsets each axis so min maps to −1 and max to +1. For min.x 2 and max.x 6,
        /// x' = 0.5x − 2. The last row stays (0,0,0,1).
        /// </summary>
        Matrix4x4 ComputeFitMatrix(Vector3 min, Vector3 max)
        {
            var size = max - min;
            var b = (max + min);

            var m = Matrix4x4.identity;
            m.SetRow(0, new Vector4((2.0f / size.x), 0.0f, 0.0f, -b.x / size.x));
            m.SetRow(1, new Vector4(0.0f, (2.0f / size.y), 0.0f, -b.y / size.y));
            m.SetRow(2, new Vector4(0.0f, 0.0f, (2.0f / size.z), -b.z / size.z));

            return m;
        }

        /// <summary>
        /// All eight corners, with x changing fastest, then y, then z.
        /// </summary>
        Vector3[] GetPointsFromBounds(Bounds bounds)
        {
            var min = bounds.min;
            var max = bounds.max;
            var points = new Vector3[]{
                new Vector3(min.x, min.y, min.z),
                new Vector3(max.x, min.y, min.z),
                new Vector3(min.x, max.y, min.z),
                new Vector3( max.x, max.y, min.z),
                new Vector3( min.x, min.y, max.z),
                new Vector3( max.x, min.y, max.z),
                new Vector3( min.x, max.y, max.z),
                new Vector3( max.x, max.y, max.z)
            };

            return points;
        }

        /// <summary>
        /// Looks from the camera position along its forward direction, using the light-space up.
        /// </summary>
        Matrix4x4 ComputeLightViewMatrix(Camera viewCamera, Vector3 lightVector)
        {
            var dir = viewCamera.transform.forward;
            var viewVector = viewCamera.transform.position;

            //cross light vector and view vector to LSUP
            var xaxis = Vector3.Cross(lightVector, dir);
            xaxis = xaxis.normalized;
            var yaxis = Vector3.Cross(xaxis, lightVector);
            yaxis = yaxis.normalized;

            return ComputeLookAtLH(viewVector, viewVector + dir, yaxis);
        }

        /// <summary>
        /// Projection from a near-plane rectangle and near and far distances. Row 1 is given three
        /// values, so its w is 0.
        /// </summary>
        Matrix4x4 ComputeFrustum(float left, float right, float bottom, float top, float near, float far)
        {
            var m = Matrix4x4.zero;
            m.SetRow(0, new Vector4(2.0f * near / (right - left), 0.0f, (right + left) / (right - left), 0.0f));
            m.SetRow(1, new Vector4(0.0f, 2.0f * near / (top - bottom), (top + bottom) / (top - bottom)));
            m.SetRow(2, new Vector4(0.0f, 0.0f, (far + near) / (far - near), 2.0f * far * near / (far - near)));
            m.SetRow(3, new Vector4(0.0f, 0.0f, -1.0f, 0.0f));
            return m;
        }

        void OnDestroy()
        {
            if (m_renderTexture)
            {
                // Releases the GPU memory of the texture.
                m_renderTexture.Release();
            }

            if (m_lightCamera)
            {
                var o = m_lightCamera.gameObject;
                // Destroys the component and the GameObject Start created for it.
                Destroy(m_lightCamera);
                Destroy(o);
            }
        }
    }
}
