/*
 * Drives one selectable board piece through highlight, hazard damage and removal. YouAreChosenOne
 * reference-counts selection, so the piece's values are added to the shared Delegator.I.picked
 * totals only on the first select and taken back on the last deselect. RemoveSelf and NeighbourPop
 * both end in the DestroySelf coroutine. That coroutine strips colliders, plays the puff, particle
 * and sound effects, shrinks the object in timed steps, hides its renderers and schedules its
 * destruction. Pieces with MyHP above zero count as hazards: Start registers them with
 * CubeHandler.inst, and they unregister when cleared. TryGreyOut, StopGreyOut and FadeOut only
 * change material alpha on AdditionalRenderersToHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CubeDestroyer : MonoBehaviour
{
    /// <summary>
    /// Hits left on a hazard; zero marks an ordinary piece, which NeighbourPop ignores and which is
    /// never registered with CubeHandler.
    /// </summary>
    public int MyHP;
    /// <summary>
    /// Indexed by remaining hits: only entry MyHP-1 stays enabled after a non-fatal hit.
    /// </summary>
    public Renderer[] HPRenderers;
    public GameObject[] myColliders;
    public float DestroyTime = 3f;
    public int Steps = 20;
    public float ShrinkTime = 1f;
    public Vector3 ShrinkedScale = new Vector3(0.1f, 0.1f, 0.1f);
    public float OutroFadeOutAlpha = 1f;
    public Renderer[] AdditionalRenderersToHide;
    public Renderer[] ParticleRenderersToHide;
    public Renderer HazardVisual;
    public ParticleEmitter PuffParticle;
    public GameObject PuffShurikenObject;
    public float CustomPuffWaitTimeBeforeMove;
    public ParticleEmitter FlowParticle;
    public ParticleSystem FlowShuriken;
    public float FlowZMod = -0.55f;
    public int multi;
    public int stageScore;
    public int move = 1;
    public int MyValue = 1;
    public int GearShift;
    public bool IsCoin;
    public bool CanBeReplacedWithCoin;
    public bool IsTakeover;
    public bool IsSpecial;
    public int ColorIndex;
    public Renderer HightlightRenderer;
    public Renderer HighlightNotRenderer;
    public float HighlightScale = 1.1f;
    public int BonusMessageIndex = -1;
    public SoundQueueItem OrbSpawnInSound;
    public SoundQueueItem OrbDestructionSound;
    public Animation StoppingAnimation;
    /// <summary>
    /// Frame of the last accepted NeighbourPop, so a hazard loses at most one hit per frame.
    /// </summary>
    private int lastCheckFrame;
    /// <summary>
    /// Count of outstanding selections; highlight and totals change only on the 0 to 1 and 1 to 0
    /// transitions.
    /// </summary>
    private int isChosen;
    /// <summary>
    /// Set by RemoveSelf so DestroySelf does not add this piece to the picked totals.
    /// </summary>
    private bool isRemoved;
    /// <summary>
    /// Cleared by RemoveSelfSilent to skip the bonus message, effects and meter particle during
    /// removal.
    /// </summary>
    private bool canShowMessage = true;
    public bool cannotGrey;
    public string shurikenID;

    public virtual void Start()
    {
        if (PuffShurikenObject != null)
            PuffShurikenObject.SetActive(false);
        if (Game.I.state == GameStates.GameOver)
            GameOverHide();
        if (HightlightRenderer)
            HightlightRenderer.enabled = false;
        if (MyHP > 0)
            CubeHandler.inst.addHazardCube(gameObject);
        // "[None]" marks an unset sound; the spawn sound is also queued only while Game.I.gogo is
        // true.
        if (OrbSpawnInSound.SoundName != "[None]" && Game.I.gogo)
            Delegator.I.CurrentScene.AddOrbSoundToQueue(OrbSpawnInSound);
    }

    public virtual void OnEnabled()
    {
    }

    public virtual void gamePauseChanged(bool b)
    {
        hideAdditionalParticleRenderers(b);
    }

    public virtual void RemoveSelfSilent()
    {
        canShowMessage = false;
        RemoveSelf();
    }

    public virtual void RemoveSelf()
    {
        isRemoved = true;
        // Passing 0 selects the default meter slot in DestroySelf.
        StartCoroutine(DestroySelf(0));
    }

    /// <summary>
    /// m chooses the meter target; coin, takeover and gear pieces always aim at slot 0, 0
    /// regardless of m.
    /// </summary>
    public virtual IEnumerator DestroySelf(int m)
    {
        if (myColliders != null)
        {
            for (int x = 0; x < myColliders.Length; x++)
                Destroy(myColliders[x]);
        }
        // Reached through NeighbourPop, which does not set isRemoved: the cleared hazard then adds
        // its own values to the picked totals.
        if (!isRemoved)
            YouAreChosenOne(true);
        if (HightlightRenderer)
            HightlightRenderer.enabled = false;
        if (BonusMessageIndex >= 0 && canShowMessage)
            MessageSystem.I.ShowBonusPickupMessage(BonusMessageIndex);
        FadeOut();
        if (ShrinkTime > 0)
        {
            if (canShowMessage)
            {
                Vector3 p;
                if (IsCoin || IsTakeover || GearShift > 0)
                    p = Delegator.I.AskMeterPosition(0, 0);
                else
                    p = Delegator.I.AskMeterPosition(m, ColorIndex);
                if (PuffShurikenObject != null)
                {
                    PuffShurikenObject.SetActive(true);
                    // Detached so the puff survives the shrink and hide below; it is destroyed on
                    // its own after one second.
                    PuffShurikenObject.transform.parent = null;
                    Destroy(PuffShurikenObject, 1f);
                    // Only raises the shared wait, never lowers it, so the longest puff among
                    // removed pieces wins.
                    if (CustomPuffWaitTimeBeforeMove > CubeHandler.inst.waitBeforeMovement)
                        CubeHandler.inst.waitBeforeMovement = CustomPuffWaitTimeBeforeMove;
                }
                if (PuffParticle)
                    PuffParticle.Emit();
                // Sends the particle to the meter unless secondary objectives are on and the meter
                // position came back as zero.
                if (!DataMaster.I.SecondaryObjectivesEnabled || (DataMaster.I.SecondaryObjectivesEnabled && p != Vector3.zero))
                {
                    ParticleController particleController = UIParticleHandler.I.InitShuriken(shurikenID, "Main Camera");
                    if ((object)particleController != null)
                    {
                        particleController.SetOriginWorldPosition(gameObject.transform.position);
                        particleController.SetTargetLocalPosition(p);
                        particleController.StartEmiter(0f, 10f, true);
                    }
                }
                if (OrbDestructionSound.SoundName != "[None]")
                    Delegator.I.CurrentScene.AddOrbSoundToQueue(OrbDestructionSound);
            }
            // Each step removes an equal slice of the gap between the start scale and
            // ShrinkedScale. With ShrinkTime 1 and Steps 20, the step interval is 0.05 s and each
            // step takes away 1/20 of the gap.
            Vector3 orgScale = gameObject.transform.localScale;
            float st = ShrinkTime;
            while (st > 0)
            {
                gameObject.transform.localScale = gameObject.transform.localScale - (orgScale - ShrinkedScale) / (ShrinkTime / (1f / Steps));
                yield return new WaitForSeconds(1f / Steps);
                st -= 1f / Steps;
            }
        }
        // Requires a Renderer on this object and a non-null AdditionalRenderersToHide array, or
        // this throws before the object is destroyed.
        GetComponent<Renderer>().enabled = false;
        for (int i = 0; i < AdditionalRenderersToHide.Length; i++)
            AdditionalRenderersToHide[i].enabled = false;
        if (HazardVisual)
            HazardVisual.enabled = false;
        hideAdditionalParticleRenderers(true);
        if (HightlightRenderer != null)
            HightlightRenderer.enabled = false;
        if (MyHP > 0)
            CubeHandler.inst.removeHazardCube(gameObject);
        // The delay counts from the end of the shrink: defaults give 3 - 1 = 2 seconds more. If
        // ShrinkTime is 0 the shrink is skipped and the full DestroyTime applies.
        Destroy(gameObject, DestroyTime - ShrinkTime);
    }

    public virtual void NeighbourPop()
    {
        if (MyHP == 0 || lastCheckFrame == Time.frameCount)
            return;
        // Recorded before the hit is applied, so a second call from another neighbour in the same
        // frame returns early.
        lastCheckFrame = Time.frameCount;
        MyHP--;
        if (MyHP <= 0)
        {
            if (CubeHandler.inst)
            {
                CubeHandler.inst.Popped(gameObject);
                // This is where a cleared hazard unregisters. DestroySelf's later removeHazardCube
                // call is skipped because MyHP is no longer above zero.
                CubeHandler.inst.removeHazardCube(gameObject);
            }
            if (CarRaceVisuals.I)
                CarRaceVisuals.I.HazardLeaving();
            MessageSystem.I.ShowHazardCleared();
            StartCoroutine(DestroySelf(0));
        }
        else
        {
            if (PuffParticle)
                PuffParticle.Emit();
            // Example: 3 hits drops to 2, so only HPRenderers[1] stays visible.
            for (int i = 0; i < HPRenderers.Length; i++)
                HPRenderers[i].enabled = i + 1 == MyHP;
        }
    }

    public virtual void NeighbourSelection(bool sel)
    {
        // Neighbours can highlight hazards only; ordinary pieces ignore the neighbour selection.
        if (MyHP > 0)
            YouAreChosenOne(sel);
    }

    public virtual void YouAreChosenOne(bool add)
    {
        if (add)
        {
            isChosen++;
            if (isChosen == 1)
            {
                // With one hit left, selecting the hazard would clear it, so the race scene hides
                // its hazard indicator. This cast assumes the current scene is a RaceScene
                // whenever HazardVisual is set.
                if (MyHP == 1 && HazardVisual)
                    (Delegator.I.CurrentScene as RaceScene).showHazard(false);
                if (HazardVisual)
                    HazardVisual.enabled = !add;
                if (HightlightRenderer)
                    HightlightRenderer.enabled = true;
                // Multiplied here and divided on deselect, so balanced calls restore the original
                // scale.
                transform.localScale = transform.localScale * HighlightScale;
                if (HighlightNotRenderer)
                    HighlightNotRenderer.enabled = false;
                ShowStoppingAnimation();
                Delegator.I.picked.multi += multi;
                Delegator.I.picked.stageScore += stageScore;
                Delegator.I.picked.move += move;
                Delegator.I.picked.value += MyValue;
                Delegator.I.picked.gear += GearShift;
                Delegator.I.picked.coin += IsCoin ? 1 : 0;
                Delegator.I.picked.takeover += IsTakeover ? 1 : 0;
                Delegator.I.picked.special += IsSpecial ? 1 : 0;
                // Color index 0 is never counted in orbsColorCounts.
                if (ColorIndex > 0)
                    Delegator.I.picked.orbsColorCounts[ColorIndex] += 1;
            }
        }
        else
        {
            isChosen--;
            if (isChosen == 0)
            {
                if (MyHP == 1 && HazardVisual)
                    (Delegator.I.CurrentScene as RaceScene).showHazard(true);
                if (HazardVisual)
                    HazardVisual.enabled = !add;
                if (HightlightRenderer)
                    HightlightRenderer.enabled = false;
                transform.localScale = transform.localScale / HighlightScale;
                if (HighlightNotRenderer)
                    HighlightNotRenderer.enabled = true;
                Delegator.I.picked.multi -= multi;
                Delegator.I.picked.stageScore -= stageScore;
                Delegator.I.picked.move -= move;
                Delegator.I.picked.value -= MyValue;
                Delegator.I.picked.gear -= GearShift;
                Delegator.I.picked.coin -= IsCoin ? 1 : 0;
                Delegator.I.picked.takeover -= IsTakeover ? 1 : 0;
                Delegator.I.picked.special -= IsSpecial ? 1 : 0;
                if (ColorIndex > 0)
                    Delegator.I.picked.orbsColorCounts[ColorIndex] -= 1;
            }
            // Clamps extra deselects so a later select still triggers the first-selection branch.
            if (isChosen < 0)
                isChosen = 0;
        }
    }

    public virtual void TryGreyOut(string tag)
    {
        // Pieces sharing the given tag, and those flagged cannotGrey, keep full opacity.
        if (tag != gameObject.tag && !cannotGrey)
        {
            for (int i = 0; i < AdditionalRenderersToHide.Length; i++)
            {
                // Renderer.material gives this renderer its own material instance, so only this
                // piece is dimmed.
                Material mat = AdditionalRenderersToHide[i].material;
                if (mat.HasProperty("_Color"))
                {
                    Color col = mat.color;
                    col.a = 0.5f;
                    mat.color = col;
                }
                else if (mat.HasProperty("_TintColor"))
                {
                    mat.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.5f));
                }
                else
                {
                    // Materials with neither known color property may still throw on .color; the
                    // failure is swallowed and that renderer stays unchanged.
                    try
                    {
                        Color col = mat.color;
                        col.a = 0.5f;
                        mat.color = col;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
    }

    public virtual void StopGreyOut()
    {
        for (int i = 0; i < AdditionalRenderersToHide.Length; i++)
        {
            Material mat = AdditionalRenderersToHide[i].material;
            if (mat.HasProperty("_Color"))
            {
                Color col = mat.color;
                col.a = 1f;
                mat.color = col;
            }
            else if (mat.HasProperty("_TintColor"))
            {
                mat.SetColor("_TintColor", Color.white);
            }
            else
            {
                try
                {
                    Color col = mat.color;
                    col.a = 1f;
                    mat.color = col;
                }
                catch (System.Exception)
                {
                }
            }
        }
    }

    public virtual void FadeOut()
    {
        // An alpha of exactly 1 means no outro fade.
        if (OutroFadeOutAlpha == 1f)
            return;
        for (int i = 0; i < AdditionalRenderersToHide.Length; i++)
        {
            // Only materials exposing _Color are faded; fadeOut reads and writes m.color directly.
            if (AdditionalRenderersToHide[i].material.HasProperty("_Color"))
                StartCoroutine(fadeOut(AdditionalRenderersToHide[i].material));
        }
    }

    private IEnumerator fadeOut(Material m)
    {
        float t = Time.time;
        Color col = m.color;
        // Drops alpha by 0.3 at once, then keeps lowering it for ShrinkTime seconds. The rate is 1
        // - (OutroFadeOutAlpha - 0.3) per second: with an OutroFadeOutAlpha of 0.5, that is 0.8
        // per second, about 1.1 in total over a one-second shrink.
        col.a = m.color.a - 0.3f;
        m.color = col;
        while (t + ShrinkTime > Time.time)
        {
            col = m.color;
            col.a = m.color.a - (1f - (OutroFadeOutAlpha - 0.3f)) * Time.deltaTime;
            m.color = col;
            yield return null;
        }
    }

    public virtual void ShowStoppingAnimation()
    {
        // Falls back to an Animation on this object and caches it for later calls.
        if (StoppingAnimation == null)
            StoppingAnimation = GetComponent<Animation>();
        if (StoppingAnimation != null)
            StoppingAnimation.Play();
    }

    public virtual void GameOverHide()
    {
        hideAdditionalParticleRenderers(true);
    }

    private void hideAdditionalParticleRenderers(bool hide)
    {
        // Also serves pause toggling, so unpausing re-enables these renderers.
        for (int i = 0; i < ParticleRenderersToHide.Length; i++)
            ParticleRenderersToHide[i].enabled = !hide;
    }
}
