/*
 * Bakes each queued battle or support card into one static texture to lower rendering cost.
 * Enqueue adds cards to a lock-guarded queue, and the RenderToTexture coroutine drains it one card
 * at a time while a given battleground stays active. For each card it clones the card under the
 * render-to-texture camera and moves the clone to the RTTUI layer with its live parts hidden. It
 * then renders the clone, copies the pixels into a new Texture2D assigned to the card, and hides
 * the real card's children that the texture now stands in for. Both entry points do nothing while
 * UserSettings.OptimizationOn is false.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


//提高兵牌性能，
//需要新建一个camera，Culling Mask设为 RTTUI 不渲染其他层
//兵牌renderTexture放到其他层

public class FightCardRender : Singleton<FightCardRender>
{
    /// <summary>
    /// Cards waiting to be baked, in arrival order; shared between Enqueue and Dequeue.
    /// </summary>
    Queue<FightCard> renderCardList;
    /// <summary>
    /// Guards every access to renderCardList made through Enqueue and Dequeue.
    /// </summary>
    readonly object syncObj;

    public FightCardRender()
    {
        renderCardList = new Queue<FightCard>();
        syncObj = new object();
    }

    /// <summary>
    /// Only Battle and Support cards are accepted, since RenderToTexture knows the frame and
    /// live-part layout of just these two types.
    /// </summary>
    public void Enqueue(FightCard card)
    {
        if (!UserSettings.OptimizationOn)
        {
            return;
        }
        if (card.m_eType != FightCard.Type.Battle && card.m_eType != FightCard.Type.Support)
        {
            return;
        }
        lock (syncObj)
        {
            renderCardList.Enqueue(card);
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the queue is empty, so the caller can check for a
    /// missing card.
    /// </summary>
    FightCard Dequeue()
    {
        FightCard renderItem = null;
        lock (syncObj)
        {
            if (renderCardList.Count > 0)
            {
                renderItem = renderCardList.Dequeue();
            }
        }

        return renderItem;
    }

    public IEnumerator RenderToTexture(BattleGround bg)
    {
        if (!UserSettings.OptimizationOn)
        {
            yield break;
        }
        GameObject rttRoot = UISystem.Instance.RTTRoot;
        UICamera rttCamera = UISystem.Instance.RTTCamera;

        // The loop ends once the battleground is destroyed or deactivated; cards still queued at
        // that point are left unbaked.
        while (bg != null && bg.gameObject.activeInHierarchy)
        {
            // Count is read here without the lock, so Dequeue may still return null; the check
            // below covers that case.
            while (renderCardList.Count == 0)
            {
                yield return null;
            }

            FightCard card = Dequeue();

            if (card == null)
            {
                yield return null;
                continue;
            }

            GameObject frame;
            if (card.m_eType == FightCard.Type.Battle)
            {
                frame = card.m_cardQualityManager.m_pUTxBackFrame.gameObject;
            }
            else
            {
                frame = card.m_pobjSpriteFrame.gameObject;
            }

            // Sets the root scale to 2 divided by the frame's scale, so their product is 2 on each
            // axis; for example, a frame scaled (400, 500) gives a root scale of (0.005, 0.004,
            // 0.004).
            float x = 2 / frame.transform.localScale.x;
            float y = 2 / frame.transform.localScale.y;
            rttRoot.transform.localScale = new Vector3(x, y, y);

            // Destroy only takes effect at the end of the frame, so DetachChildren is also called
            // to clear leftover clones from the camera straight away.
            for (int i = 0; i < rttCamera.transform.childCount; i++)
            {
                GameObject.Destroy(rttCamera.transform.GetChild(i).gameObject);
            }
            rttCamera.transform.DetachChildren();
            GameObject dupObj = GameObject.Instantiate(card.gameObject) as GameObject;
            // The clone keeps only the card's visuals; its FightCard component is removed.
            GameObject.Destroy(dupObj.GetComponent<FightCard>());
            dupObj.transform.parent = rttCamera.transform;

            // Hides the halo, wait label, effects and, for Battle cards, the ATK and HP labels, so
            // the baked image leaves out the parts that stay live on the real card.
            SetLayerRecursively(dupObj, LayerMask.NameToLayer("RTTUI"), card.m_eType);

            GameObject.Destroy(dupObj.GetComponentInChildren<TweenPosition>());
            GameObject.Destroy(dupObj.GetComponentInChildren<TweenRotation>());

            // Assumes the card's content sits three levels deep; zeroing each offset centres the
            // clone in front of the camera.
            Transform cardTrans = dupObj.transform.GetChild(0);
            cardTrans.localPosition = Vector3.zero;
            cardTrans.GetChild(0).localPosition = Vector3.zero;
            cardTrans.GetChild(0).GetChild(0).localPosition = Vector3.zero;

            dupObj.transform.localScale = Vector3.one;
            dupObj.transform.localPosition = Vector3.zero;
            // Waits two frames so the deferred Destroy calls and the clone's placement take effect
            // before rendering.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            RenderTexture renderTexture = rttCamera.camera.targetTexture;
            // ReadPixels reads from the active RenderTexture, so the camera target has to be made
            // active first.
            RenderTexture.active = renderTexture;
            Texture2D outTexture = new Texture2D(renderTexture.width,
                                                 renderTexture.height,
                                                 TextureFormat.ARGB32,
                                                 false, true);

            rttCamera.camera.Render();

            outTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            // Apply uploads the pixels read on the CPU to the GPU so the texture can be displayed.
            outTexture.Apply();

            card.m_pobjRenderTexture.mainTexture = outTexture;

            RenderTexture.active = null;

            GameObject.Destroy(dupObj);

            rttCamera.transform.DetachChildren();

            // Frees the render target's memory now that its pixels have been copied into
            // outTexture.
            renderTexture.DiscardContents(true, true);
            renderTexture.Release();

            yield return null;

            // Follows the same three-level path as the clone to reach the real card's content
            // children.
            Transform cardContent = card.gameObject.transform.GetChild(0).GetChild(0).GetChild(0);
            for (int i = 0; i < cardContent.childCount; i++)
            {
                Transform child = cardContent.GetChild(i);
                // Skips children that are already inactive, the render-texture holder itself and
                // effects, so these stay as they are.
                if (!child.gameObject.activeInHierarchy ||
                    child == card.m_pobjRenderTexture.transform ||
                    child.GetComponent<Effect>() != null)
                {
                    continue;
                }
                if (card.m_eType == FightCard.Type.Battle)
                {
                    // For Battle cards, only the halo and the ATK and HP labels stay visible on
                    // top of the baked image.
                    if (child != card.m_pobjHalo.transform &&
                        child != card.m_pobjLabelATK.transform &&
                        child != card.m_pobjLabelHP.transform)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (child != card.m_pobjWaitUI.transform)
                    {
                        child.gameObject.SetActive(false);
                    }
                    else
                    {
                        // For Support cards the wait UI stays visible, but its first sprite found
                        // through GetComponentInChildren is hidden.
                        UISprite waitIcon = child.GetComponentInChildren<UISprite>();
                        if (waitIcon != null)
                        {
                            waitIcon.gameObject.SetActive(false);
                        }
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Applies the layer to the whole subtree and hides, by name or by the presence of an Effect,
    /// the parts that the real card keeps live.
    /// </summary>
    static void SetLayerRecursively(GameObject obj, int layer, FightCard.Type type)
    {
        if (obj == null) return;
        obj.layer = layer;

        string objName = obj.name;
        // ATK and HP labels are hidden only for Battle cards, so on Support cards they end up in
        // the baked image.
        if (objName.Equals("Halo") ||
            objName.Equals("Label_Wait") ||
            ((objName.Equals("Label_ATK") || objName.Equals("Label_HP")) && type == FightCard.Type.Battle) ||
            obj.GetComponent<Effect>() != null)
        {
            obj.SetActive(false);
        }

        int childCount = obj.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            SetLayerRecursively(obj.transform.GetChild(i).gameObject, layer, type);
        }
    }

    /// <summary>
    /// FrameTexture Alpha通道没有相应分割
    /// </summary>
    /// <param name="card"></param>
    void TestRenderTexture(FightCard card)
    {
        Texture2D origin1 = card.m_cardQualityManager.m_pUTxBackFrame.mainTexture as Texture2D;
        Texture2D copy1 = new Texture2D(origin1.width,
                                        origin1.height,
                                        TextureFormat.RGBA32,
                                        false, true);
        copy1.SetPixels32(origin1.GetPixels32());
        copy1.Apply();

        Texture2D dup1 = GameObject.Instantiate(copy1) as Texture2D;
        card.gameObject.AddComponent<MeshRenderer>();
        card.renderer.material.mainTexture = dup1;

        TextureScale.Bilinear(dup1,
                              (int)card.m_cardQualityManager.m_pUTxBackFrame.transform.localScale.x,
                              (int)card.m_cardQualityManager.m_pUTxBackFrame.transform.localScale.y);

        Texture2D origin2 = card.m_pobjTextureImg.mainTexture as Texture2D;
        Texture2D copy2 = new Texture2D(origin2.width,
                                        origin2.height,
                                        TextureFormat.RGBA32,
                                        false, true);
        copy2.SetPixels(origin2.GetPixels());
        copy2.Apply();

        Texture2D dup2 = GameObject.Instantiate(copy2) as Texture2D;
        card.renderer.material.mainTexture = dup2;

        TextureScale.Bilinear(dup2,
                              (int)card.m_pobjTextureImg.transform.localScale.x,
                              (int)card.m_pobjTextureImg.transform.localScale.y);


        DebugLog.Log(string.Format("TestTexture frame:{0},{1}  img:{2},{3}",
                                   dup1.width, dup1.height, dup2.width, dup2.height));

        Texture2D result = new Texture2D(dup1.width, dup1.height, TextureFormat.RGBA32, false, true);

        result.wrapMode = TextureWrapMode.Clamp;
        result.filterMode = FilterMode.Bilinear;
        result.anisoLevel = 1;

        Color32[] pixel1 = dup1.GetPixels32();
        Color32[] pixel2 = dup2.GetPixels32();

        Color32[] pixels = pixel1.Clone() as Color32[];

        for (int i = 0; i < dup1.height; i++)
        {
            if (i >= dup2.height)
            {
                break;
            }
            for (int j = 0; j < dup1.width; j++)
            {
                if (j >= dup2.width)
                {
                    break;
                }
                int k1 = i * dup1.width + j;
                int k2 = i * dup2.width + j;

                // Blends using the frame's alpha: a frame pixel with r=200 and alpha 128 (a≈0.502)
                // over an image pixel with r=100 gives 200·0.502+100·0.498≈150.
                float a = pixel1[k1].a / 255.0f;

                pixels[k1].r = (byte)(pixel1[k1].r * a + pixel2[k2].r * (1 - a));
                pixels[k1].g = (byte)(pixel1[k1].g * a + pixel2[k2].g * (1 - a));
                pixels[k1].b = (byte)(pixel1[k1].b * a + pixel2[k2].b * (1 - a));
                // The output alpha is the smaller of the two source alphas.
                pixels[k1].a = pixel1[k1].a > pixel2[k2].a ? pixel2[k2].a : pixel1[k1].a;
            }
        }

        result.SetPixels32(pixels);
        result.Apply();

        BattleGround battle = card.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
    }
}
