/*
 * Records a potion tile's past as four parallel stacks (events, descriptors, coordinates and
 * arrays of status mementos) plus the last tile ID seen. AddEvent pushes onto the stacks together,
 * while each Pop method removes from one list only, so a caller stepping back must pop every list
 * it relies on to keep them aligned. Get methods peek at the first or last entry and fall back to
 * a default on empty lists, except GetLastTileDescriptor. GetCopy gives a separate history whose
 * lists can change independently.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
    public class PotionTileHistory
    {
        protected List<PotionTileHistoryEvent> m_lTileHistory;
        protected List<string> m_lTileDescriptorsOnHistory;
        protected List<Coordinate> m_lTileCoordinates;
        /// <summary>
        /// Each entry is pushed by AddEvent and holds one memento per PotionTileStatus component
        /// the tile had at that moment.
        /// </summary>
        List<IMemento<PotionTileStatus>[]> m_lPotionTileStatusMementos;
        protected int m_iTileId;

        public PotionTileHistory()
        {
            m_lTileHistory = new List<Pooks.PotionTileHistoryEvent>();
            m_lTileDescriptorsOnHistory = new List<string>();
            m_lTileCoordinates = new List<Coordinate>();
            m_lPotionTileStatusMementos = new List<IMemento<PotionTileStatus>[]>();
        }

        public virtual void AddEvent(PotionTileHistoryEvent historyEvent, PotionTile tile)
        {
            m_lTileHistory.Add(historyEvent);
            m_lTileDescriptorsOnHistory.Add(tile.GetTileDescriptor());
            m_lTileCoordinates.Add(tile.Coordinates);
            // Overwritten on every call rather than stacked, so the history keeps only the most
            // recent tile ID.
            m_iTileId = tile.ID;

            // The memento array keeps component order, which is the order later returned by
            // GetLastStatuses and PopLastStatuses.
            PotionTileStatus[] pStatus = tile.GetComponents<PotionTileStatus>();

            if(pStatus != null)
            {
                IMemento<PotionTileStatus>[] pMemento = new IMemento<PotionTileStatus>[pStatus.Length]; 

                for(int zz = 0; zz < pStatus.Length; zz++)
                {
                    pMemento[zz] = pStatus[zz].GetSavedMemento();
                }   

                m_lPotionTileStatusMementos.Add(pMemento);
            }
        }

        /// <summary>
        /// Returns the newest memento array cast to T; if any entry is not a T the cast throws, the
        /// exception is logged and null is returned, as it is for an empty history.
        /// </summary>
        public T[] GetLastStatuses<T>() where T : IMemento<PotionTileStatus>
        {
            if(m_lPotionTileStatusMementos != null && m_lPotionTileStatusMementos.Count > 0)
            {
                try
                {
                    T[] result = ConvertStatusMementos<T>(m_lPotionTileStatusMementos);
                    return result;
                }
                catch(System.Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the last array without removing it, casting each element to T; the list must be
        /// non-empty or the index Count - 1 throws.
        /// </summary>
        public static T[] ConvertStatusMementos<T>(List<IMemento<PotionTileStatus>[]> lPotionTileStatusMementos)
        {
            IMemento<PotionTileStatus>[] converted = lPotionTileStatusMementos[lPotionTileStatusMementos.Count - 1];
            int iMementoCount = converted.Length;
            T[] result = new T[iMementoCount];

            for(int zz = 0; zz < iMementoCount; zz++)
            {
                result[zz] = (T)converted[zz];
            }

            return result;
        }

        /// <summary>
        /// RemoveAt runs only after the conversion succeeded, so a failed cast logs, returns null
        /// and leaves the newest entry in place.
        /// </summary>
        public T[] PopLastStatuses<T>() where T : IMemento<PotionTileStatus>
        {
            if(m_lPotionTileStatusMementos != null && m_lPotionTileStatusMementos.Count > 0)
            {
                try
                {
                    T[] result = ConvertStatusMementos<T>(m_lPotionTileStatusMementos);

                    m_lPotionTileStatusMementos.RemoveAt(m_lPotionTileStatusMementos.Count - 1);
                    return result;
                }
                catch(System.Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return null;
        }

        /// <summary>
        /// The new lists are shallow copies: adding to or popping the copy leaves this history
        /// untouched, but the memento arrays themselves are shared by both.
        /// </summary>
        public virtual PotionTileHistory GetCopy()
        {
            return new PotionTileHistory()
            {
                TileId = m_iTileId,
                TileHistory = new List<PotionTileHistoryEvent>(TileHistory),
                TileDescriptorsOnHistory = new List<string>(TileDescriptorsOnHistory),
                TileCoordinates = new List<Coordinate>(TileCoordinates),
                PotionTileStatusMementos = new List<IMemento<PotionTileStatus>[]>(PotionTileStatusMementos)
            };
        }

        /// <summary>
        /// Returns a default Coordinate when none is recorded, which callers cannot tell apart from
        /// a real default coordinate.
        /// </summary>
        public Coordinate GetLastCoordinate()
        {
            Coordinate lastCoordinate = new Coordinate();

            if(m_lTileCoordinates.Count > 0)
            {
                lastCoordinate = m_lTileCoordinates[m_lTileCoordinates.Count - 1];
            }

            return lastCoordinate;
        }

        public Coordinate PopLastCoordinate()
        {
            Coordinate lastCoordinate = new Coordinate();

            if(m_lTileCoordinates.Count > 0)
            {
                lastCoordinate = m_lTileCoordinates[m_lTileCoordinates.Count - 1];
                m_lTileCoordinates.RemoveAt(m_lTileCoordinates.Count - 1);
            }

            return lastCoordinate;
        }

        /// <summary>
        /// Removes only the event; the descriptor, coordinate and memento stacks keep their last
        /// entries until popped separately. Returns IDLE on an empty history.
        /// </summary>
        public PotionTileHistoryEvent PopLastEvent()
        {
            PotionTileHistoryEvent lastEvent = PotionTileHistoryEvent.IDLE;

            if(m_lTileHistory.Count > 0)
            {
                lastEvent = m_lTileHistory[m_lTileHistory.Count - 1];
                m_lTileHistory.RemoveAt(m_lTileHistory.Count - 1);
            }

            return lastEvent;
        }

        public string PopLastTileDescriptor()
        {
            string desc = string.Empty;

            if(m_lTileDescriptorsOnHistory.Count > 0)
            {
                desc = m_lTileDescriptorsOnHistory[m_lTileDescriptorsOnHistory.Count - 1];
                m_lTileDescriptorsOnHistory.RemoveAt(m_lTileDescriptorsOnHistory.Count - 1);
            }

            return desc;
        }

        public string GetFirstTileDescriptor()
        {
            if(m_lTileDescriptorsOnHistory.Count > 0)
            {
                return m_lTileDescriptorsOnHistory[0];
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike the other accessors there is no empty check, so calling this before any AddEvent
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetLastTileDescriptor()
        {
            return m_lTileDescriptorsOnHistory[m_lTileDescriptorsOnHistory.Count - 1];
        }

        public PotionTileHistoryEvent GetFirstEvent()
        {
            if(m_lTileHistory.Count > 0)
            {
                return m_lTileHistory[0];
            }

            return PotionTileHistoryEvent.IDLE;
        }

        public PotionTileHistoryEvent GetLastEvent()
        {
            if(m_lTileHistory.Count > 0)
            {
                return m_lTileHistory[m_lTileHistory.Count - 1];
            }

            return PotionTileHistoryEvent.IDLE;
        }

        /// <summary>
        /// Logs one line per event, each prefixed with the tile ID, oldest first.
        /// </summary>
        public void PrintEvents()
        {
            foreach(var e in m_lTileHistory)
            {
                Debug.Log(m_iTileId + " " + e);
            }
        }
        
        /// <summary>
        /// The setters replace the list references outright; GetCopy uses them to install its
        /// copied lists.
        /// </summary>
        public List<IMemento<PotionTileStatus>[]> PotionTileStatusMementos
        {
            get
            {
                return m_lPotionTileStatusMementos;
            }
            set
            {
                m_lPotionTileStatusMementos = value;
            }
        }

        public List<PotionTileHistoryEvent> TileHistory
        {
            get
            {
                return m_lTileHistory;
            }
            set
            {
                m_lTileHistory = value;
            }
        }

        public List<string> TileDescriptorsOnHistory
        {
            get
            {
                return m_lTileDescriptorsOnHistory;
            }
            set
            {
                m_lTileDescriptorsOnHistory = value;
            }
        }

        public List<Coordinate> TileCoordinates
        {
            get
            {
                return m_lTileCoordinates;
            }

            set
            {
                m_lTileCoordinates = value;
            }
        }

        public int TileId
        {
            get
            {
                return m_iTileId;
            }
            set
            {
                m_iTileId = value;
            }
        }

        /// <summary>
        /// Each loop appends a separator after every item and the Substring call strips the last
        /// one. Example: ID 3 with events A and B gives "3.  History[A-B] " before the descriptor
        /// and coordinate parts; the coordinate separator is three characters long, hence Length -
        /// 3.
        /// </summary>
        public override string ToString()
        {
            string result = m_iTileId + ". ";
            
            result += " History[";
            foreach(PotionTileHistoryEvent e in TileHistory)
            {
                result += e + "-";
            }
            result = result.Substring(0, result.Length - 1) + "] ";

            result += " Desc[";
            foreach(string d in m_lTileDescriptorsOnHistory)
            {
                result += d + "-";
            }
            result = result.Substring(0, result.Length - 1) + "] ";

            result += " Coor[";
            foreach(Coordinate c in m_lTileCoordinates)
            {
                result += c.Line + "," + c.Column + " - ";
            }
            result = result.Substring(0, result.Length - 3) + "] ";

            return result;
        }
    }
}
