/*
 * Plays a one-shot visual effect made of a particle system, a sprite animation or both, then
 * reports completion and destroys itself. The static Create loads a prefab from "Effects/" and
 * instantiates it, following the reference prefab when the instance is flagged as a reference.
 * Start chooses the particle system or sprite animation, adjusts scale and depth, plays a matching
 * sound and runs the V3 callback. Update then counts down the trigger and preparation timers and
 * ends the effect once playback stops or OnFinished has been called.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	/// <summary>
	/// Seconds left before m_pfunTrigger fires; zero or less means no trigger countdown runs.
	/// </summary>
	public float m_fTriggerTime;

	public bool m_bReference = false;	//是否引用其他的特效
	public GameObject m_pobjRefrencePrefab;
	
	private UISpriteAnimation m_pobjSpriteAnim;
	private ParticleSystem m_pobjParticleSystem;
	protected bool m_bLooping;  //是否循环播放
	protected Callback m_pfunCallback;  //播放完毕后回调
	protected Callback m_pfunV3Callback;
	protected Callback m_pfunTrigger;
	
	/// <summary>
	/// Copied into m_fTimer in Start; when it runs out, the completion callback is queued and
	/// cleared, so it fires early at most once.
	/// </summary>
	public float m_fPreparation = 0.5f;	//显示预设值
	protected bool m_bPlaying = true;	//是否播放结束
	protected float m_fTimer;
    protected bool m_bForceFinished = false;
    protected bool m_bCallbackOnTrigger = false;
    private bool m_bPreLoad = false;

    /// <summary>
    /// 是否在触发后立即执行回调
    /// </summary>
    public bool CallOnTrigger
    {
        get
        {
            return m_bCallbackOnTrigger;
        }
        set
        {
            m_bCallbackOnTrigger = value;
        }
    }

    public bool PreLoad
    {
        get { return m_bPreLoad; }
        set { m_bPreLoad = value; }
    }

    
	public Vector3 m_vec3Scale = Vector3.one;
   
	// Use this for initialization
	void Start ()
	{   
        m_bPlaying = true;

        if (base.particleSystem != null)
        {
            m_pobjParticleSystem = base.particleSystem;
            // Local scale is reset first so lossyScale reflects only the parents; e.g. a UI root
            // scale of 0.002 makes the local scale 500, cancelling the root scale.
            base.transform.localScale = Vector3.one;
            //根据特效是否能够正常的伸缩缩放
            if (!Mathf.Approximately(base.transform.lossyScale.x, 1.0f))
            {
                base.transform.localScale = new Vector3(
                    1.0f / UISystem.Instance.uiRoot.transform.localScale.x,
                    1.0f / UISystem.Instance.uiRoot.transform.localScale.y,
                    1.0f / UISystem.Instance.uiRoot.transform.localScale.z
                    );
            }

        }
        else
        {
            base.transform.localScale = Vector3.one;
            m_pobjParticleSystem = base.GetComponentInChildren<ParticleSystem>();
        }

        if (m_pobjParticleSystem != null)
		{
			Vector3 v = base.transform.localPosition;
			// Shifts the object by -15 in local z whenever particles exist, e.g. z 0 becomes -15.
			v.z -= 15f;
			base.transform.localPosition = v;
			
			m_bLooping = m_pobjParticleSystem.loop;
			m_pobjParticleSystem.Play(true);
		}
		
		// When both kinds exist, the sprite animation's loop flag and m_vec3Scale override the
		// values set for the particles.
		m_pobjSpriteAnim = base.GetComponentInChildren<UISpriteAnimation>();
		if (m_pobjSpriteAnim != null)
		{
			m_bLooping = m_pobjSpriteAnim.loop;
			base.transform.localScale = m_vec3Scale;
		}
		
		m_fTimer = m_fPreparation;

        // With PreLoad set, the sound is skipped and the flag is cleared, so only this one Start
        // stays silent.
        ResourceSystem.Load("Sound/S" + name, typeof(AudioClip), delegate(Object asset)
        {
            if (asset == null || PreLoad)
            {
                PreLoad = false;
                return;
            }
            NGUITools.PlaySound(asset as AudioClip);
        });

		// Runs synchronously at the end of Start, so SetV3Callback must be called before the
		// effect's first frame.
		if (m_pfunV3Callback != null)
		{
			m_pfunV3Callback();
		}
	}

	/// <summary>
	/// Handlers are combined with +=, so repeated calls add callbacks rather than replace them.
	/// </summary>
	public void SetCallback(Callback cb)
	{
		m_pfunCallback += cb;
	}

	public void SetTrigger(Callback cb)
	{
		m_pfunTrigger += cb;
	}

	public void SetV3Callback(Callback cb)
	{
		m_pfunV3Callback += cb;
	}

	// Update is called once per frame
	void Update ()
	{   
		if (!m_bPlaying)
		{
			return;
		}

        if (m_bForceFinished)
        {
            m_bPlaying = false;

            // The callback is deferred to the next tick while the object is destroyed in this
            // frame.
            if (m_pfunCallback != null)
            {
                GameClient.Instance.NextTick(m_pfunCallback);
            }
            
            Destroy(gameObject);
            return;
        }

        if (m_fTriggerTime > 0.0f)
        {
            m_fTriggerTime -= Time.deltaTime;
            if (m_fTriggerTime <= 0.0f)
            {
                m_fTriggerTime = 0.0f;
                if (m_pfunTrigger != null)
                {
                    m_pfunTrigger();
                    m_pfunTrigger = null;
                }
                // With CallOnTrigger, the completion callback runs now and is nulled, so the later
                // timer and stop paths cannot fire it again.
                if (m_bCallbackOnTrigger && m_pfunCallback != null)
                {
                    m_pfunCallback();
                    m_pfunCallback = null;
                }
            }
        }

		// 播放倒计时
		if (m_fTimer > 0.0f)
		{
            
			m_fTimer -= Time.deltaTime;
			if (m_fTimer <= 0.0f)
			{
				if (m_pfunCallback != null)
				{
                    GameClient.Instance.NextTick(m_pfunCallback);
				}
                m_pfunCallback = null;
			}
		}

		// Playback end is taken from the sprite animation first; if it is still playing, the
		// particle check below decides.
		if (m_pobjSpriteAnim != null && !m_pobjSpriteAnim.isPlaying)
		{
			m_bPlaying = false;
			
			if (m_pfunCallback != null)
			{
				GameClient.Instance.NextTick(m_pfunCallback);
			}
            
			Destroy(gameObject);
			
			return;
		}
		
		if (m_pobjParticleSystem != null && !m_pobjParticleSystem.isPlaying)
		{   
			m_bPlaying = false;
			
			if (m_pfunCallback != null)
			{
				GameClient.Instance.NextTick(m_pfunCallback);
			}
           
			Destroy(gameObject);
			
			return;
		}
	}
	
	/// <summary>
	/// Only sets a flag; the effect actually finishes and is destroyed on the next Update.
	/// </summary>
	private void OnFinished()
	{
        m_bForceFinished = true;
	}
	
	//创建特效
	public delegate void OnEffectCreate(Effect effect);
	/// <summary>
	/// Loads asynchronously; cb receives null when the prefab is missing, otherwise the ready
	/// Effect.
	/// </summary>
	public static void Create(string effectName, OnEffectCreate cb)
	{
		ResourceSystem.Load("Effects/" + effectName, delegate(Object prefab)
		{
			if (prefab == null)
			{
				cb(null);
				return;
			}
			
			Effect effect = Create(prefab);
            
			cb(effect);
		});
	}
	
	/// <summary>
	/// Adds an Effect when the prefab has none; for a reference prefab it destroys this instance
	/// and recurses on the referenced prefab, and if that is null it logs and returns the flagged
	/// instance itself.
	/// </summary>
	private static Effect Create(Object prefab)
	{ 
		GameObject effectObj = Instantiate(prefab) as GameObject;
        effectObj.name = prefab.name;

        Effect effect = effectObj.GetComponent<Effect>();
		if (effect == null)
		{
            effect = effectObj.AddComponent<Effect>();
		}
		//如果是引用的
		else if (effect.m_bReference)
		{
			prefab = effect.m_pobjRefrencePrefab;
            if (prefab != null)
            {
                Destroy(effectObj);
                return Create(prefab);
            }
            else
            {
                DebugLog.LogError("prefab == null " + effect.name);
            }
		}
		return effect;
	}
}
