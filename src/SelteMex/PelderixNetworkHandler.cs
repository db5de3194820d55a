/*
 * Holds ad-network entries, each pairing an integer id, a name and an order number.
 * NativeInsterAdOrder.addata passes its arguments to IDNetwork.add_adnetwork, which appends a new
 * ADNetwork to the list. The list keeps the order of insertion and is not sorted by the order
 * number. PELDERIXNetworkHandlerDelegate is a MonoBehaviour base whose subclasses receive a
 * network call's data string on success or an error message on failure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelteMex
{
    public class DataPrefs
    {
    }

    public class ADNetwork
    {
        public int mp_id = 0;
        public string network_adname;
        public int netowrk_adorder;

        public ADNetwork(int setmp_id, string setadnetworkname, int setorder)
        {
            mp_id = setmp_id;
            this.network_adname = setadnetworkname;
            this.netowrk_adorder = setorder;

        }

    }

    public class IDNetwork
    {
        public List<ADNetwork> adnetwork;
        public IDNetwork()
        {
            this.adnetwork = new List<ADNetwork>();
        }
        public void add_adnetwork(int setmp_id, string setname, int setorder)
        {
            ADNetwork new_addnetwork = new ADNetwork(setmp_id, setname, setorder);
            this.adnetwork.Add(new_addnetwork);
        }


    }

    public class NativeInsterAdOrder
    {
        public IDNetwork idnetowrk;

        public NativeInsterAdOrder()
        {
            this.idnetowrk = new IDNetwork();

        }

        public void addata(int setmp_id, string setname, int setorder)
        {
            this.idnetowrk.add_adnetwork(setmp_id, setname, setorder);

        }
    }

    public abstract class PELDERIXNetworkHandlerDelegate : MonoBehaviour
    {
        public abstract void NetworkCallFailure(string errorMsg);
        public abstract void NetworkCallSuccess(string data);
    }
}
