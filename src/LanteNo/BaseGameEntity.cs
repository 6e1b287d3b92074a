/*
 * Base for game objects driven by a state machine. On Awake each instance takes the next number
 * from a static counter as its ID, builds its StateMachine and registers itself with the shared
 * EntityManager on the broadcast channel. Per-frame updates, physics updates and incoming messages
 * are all forwarded to that machine, while a timer accumulates frame time.
 */
using UnityEngine;

namespace LanteNo
{
    public abstract class BaseGameEntity : MonoBehaviour
    {
        protected BaseGameEntity() { }

        public int ID { get { return mID; } }

        public bool Tagged { get { return mTag; } }

        public StateMachine FSM { get { return mFSM; } }

        public virtual void Awake()
        {
            mType = EntityType.DEFAULT_ENTITY_TYPE;
            // IDs stay unique only until ResetNextValidID sets the counter back to 0. After that a
            // new entity can reuse an ID, and the manager keeps whichever entity registered under
            // that ID first.
            mID = NextValidID();
            mFSM = new StateMachine(this);
            EntityManager.Instance().RegisterEntity(this);
        }

        public virtual void Start()
        {
            mTag = false;
            mReadyForTriggerUpdate = false;
            mAlive = true;
            // The timer starts at 30, not 0, so GetTime reads 30 plus the elapsed seconds until
            // ResetTimer is called.
            mTime = 30;
        }

        public virtual void Update()
        {
            mTime += Time.deltaTime;
            mFSM.Update();
        }

        public virtual void FixedUpdate()
        {
            mFSM.FixedUpdate();
        }

        protected int NextValidID() { return sNextValidID++; }

        public virtual bool HandleMessage(Telegram msg)
        {
            return mFSM.HandleMessage(msg);
        }

        protected int mID;
        protected EntityType mType;
        protected bool mTag;
        protected bool mReadyForTriggerUpdate;

        protected bool mAlive;
        protected StateMachine mFSM;

        static int sNextValidID = 0;
        public static int GetNextValidID() { return sNextValidID; }
        public static void ResetNextValidID() { sNextValidID = 0; }

        public void Tag()
        {
            mTag = true;
        }

        public void UnTag()
        {
            mTag = false;
        }

        protected float mTime;

        public float GetTime()
        {
            return mTime;
        }
        public void ResetTimer(){
            mTime = 0;
        }

        public EntityType GetEntityType()
        {
            return mType;
        }

        public void ChangeState(State newState)
        {
             mFSM.ChangeState(newState);
             AddSt(newState);
        }

        public void AddSt(State st)
        {  
        }
        public void AddActList(string sSt)
        {
        }

    }
}
