/*
 * Syncs an Animator over Photon. GetParameters sorts the controller's parameters by type into name
 * lists. OnPhotonSerializeView then writes or reads, in a fixed order, the parameter count, every
 * float, int and bool value, the layer count and each layer weight. Values carry no names and are
 * matched by position, so sender and receiver must build the same lists from matching controllers.
 * Triggers are counted but never sent.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class CustomAnimatorView : MonoBehaviourPunCallbacks, IPunObservable
{
    public Animator anim;
    List<string> float_parameters;
    List<string> int_parameters;
    List<string> bool_parameters;
    [Header("Trigger parameters are not synced, use Rpc where u hit them")]
    public List<string> trigger_parameters;

    public int parametersCount;
    public int sentCount;
    public int receivedCount;

    /// <summary>
    /// Rebuilding in the editor keeps the lists and counts shown in the inspector up to date.
    /// </summary>
    void OnValidate()
    {
        GetParameters();
    }

    void Awake()
    {
        GetParameters();
    }

    /// <summary>
    /// Creates all four lists anew, so repeated calls do not duplicate names. Any trigger names set
    /// in the inspector are replaced by the controller's own.
    /// </summary>
    void GetParameters()
    {
        float_parameters = new List<string>();
        int_parameters = new List<string>();
        bool_parameters = new List<string>();
        trigger_parameters = new List<string>();
        // The count includes triggers. For example, 2 floats, 1 bool and 1 trigger give 4,
        // although only 3 values follow in the stream.
        parametersCount = 0;

        foreach (var item in anim.parameters)
        {
            switch (item.type)
            {
                case AnimatorControllerParameterType.Float:
                    float_parameters.Add(item.name);
                    parametersCount++;
                    break;
                case AnimatorControllerParameterType.Int:
                    parametersCount++;
                    int_parameters.Add(item.name);
                    break;
                case AnimatorControllerParameterType.Bool:
                    parametersCount++;
                    bool_parameters.Add(item.name);
                    break;
                case AnimatorControllerParameterType.Trigger:
                    parametersCount++;
                    trigger_parameters.Add(item.name);
                    break;
                default:
                    break;
            }
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            sentCount = 0;
            // The count goes first so the receiver can compare it with its own.
            stream.SendNext(parametersCount);
            foreach (var item in float_parameters)
            {
                stream.SendNext(anim.GetFloat(item));
                sentCount++;
            }
            foreach (var item in int_parameters)
            {
                sentCount++;
                stream.SendNext(anim.GetInteger(item));
            }

            foreach (var item in bool_parameters)
            {
                sentCount++;
                stream.SendNext(anim.GetBool(item));
            }
            stream.SendNext(anim.layerCount);
            for (int i = 0; i < anim.layerCount; i++)
            {
                stream.SendNext(anim.GetLayerWeight(i));
            }
        }
        else
        {
            receivedCount = 0;
            // A mismatch is only logged. Reading continues with the local lists.
            int paramsCount = (int)stream.ReceiveNext();
            if (parametersCount != paramsCount)
            {
                Debug.LogError("Mismatch in parameters in custom animator view", gameObject);
            }
            for (int i = 0; i < float_parameters.Count; i++)
            {
                anim.SetFloat(float_parameters[i], (float)stream.ReceiveNext());
                receivedCount++;
            }
            for (int i = 0; i < int_parameters.Count; i++)
            {
                anim.SetInteger(int_parameters[i], (int)stream.ReceiveNext());
                receivedCount++;
            }
            for (int i = 0; i < bool_parameters.Count; i++)
            {
                anim.SetBool(bool_parameters[i], (bool)stream.ReceiveNext());
                receivedCount++;
            }

            int layers = (int)stream.ReceiveNext();
            if (layers != anim.layerCount)
            {
                Debug.LogError("Mismatch in layer count in custom animator view", gameObject);
            }
            // Weights are read for the local layer count, one per layer, after the sent count has
            // been checked.
            for (int i = 0; i < anim.layerCount; i++)
            {
                anim.SetLayerWeight(i, (float)stream.ReceiveNext());
            }
        }
    }
}
