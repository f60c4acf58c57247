/*
 * Base for AI-driven characters: it attaches an AIRuntimeController built from an AI asset,
 * refreshes the characters inside the owner's sensor area, and turns newly sensed enemies into
 * hate entries. UpdateSensorInside must run before UpdateHate, because hate is built from the
 * insideCharacters list that the sensor step leaves behind.
 */
using UnityEngine;

public class AIControllerBase : ControllerBase
{
    public AIRuntimeController aiRuntimeController = null;

    bool isActive = true;
    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            isActive = value;
        }
    }

    public AIControllerBase()
    {
    }

    public void SetupAIController(string path)
    {

        // This runs only once per controller. Once the component exists, later calls do nothing,
        // even if the load below failed.
        if (aiRuntimeController == null)
        {
            aiRuntimeController = owner.gameObject.AddComponent<AIRuntimeController>();

            AISystem.AIController aicnt = null;

            if (false == NetworkManager.UseAssetBundle)
            {
                aicnt = (AISystem.AIController)ResourceManager.I.Load(path + ".asset");
            }
            else
            {
                // With asset bundles, the bundle model is looked up by the directory part of the
                // path. The asset is then loaded from that bundle by the full path plus ".asset".
                var model = ResourceManager.I.GetAssetModel(System.IO.Path.GetDirectoryName(path));

                aicnt = (AISystem.AIController)model.assetBundle.Load(path + ".asset");
            }

            if( aicnt == null)
            {
                Debug.LogError("Laod Failed! AISystemObject : " + path);
                return;
            }

            aiRuntimeController.originalController = aicnt;
            
            aiRuntimeController.SetAIController();
        }
    }

    protected override void UpdateSensorInside()
    {
        if (owner.SensorArea == null)
            return;

        var state = this.owner.StateContext.CurrentState;
        var id = state.GetID();

        // In any state other than ID 0 or 2, the previous insideCharacters list is kept, so hate
        // goes on being built from the last sensing.
        if( id != 0 && id != 2)
        {
            return;
        }
        this.insideCharacters = this.owner.SensorArea.GetCharactersInside(this.owner.SensorArea.FilterOwner);
    }

    protected override void UpdateHate()
    {
        // This is the hate-map size before the update. The exclamation mark is shown only when the
        // map goes from empty to non-empty, and not for owners on the user's team.
        var count = this.owner.HateMap.Count;

        if (this.insideCharacters.Count > 0)
        {

            foreach (var character in this.insideCharacters)
            {
                if (character == null)
                    continue;

                if (character.IsDead())
                    continue;
                
                if (null != character.GetStatus(Refer.Status.Stealth))
                    continue;

                if (owner.GetRelationship(character).type != Relationship.Type.Enemy)
                    continue;

                // While IsActive is false, no new entries are added, but existing hate still
                // passes through base.UpdateHate.
                if (!this.isActive)
                    continue;

                // Only unseen characters get an entry, so sensing the same enemy again does not
                // stack hate here.
                if (!this.owner.HateMap.ContainsKey(character))
                {
                    this.owner.AddHate(character, 0f, 1.0f);
                }
            }
        }
        base.UpdateHate();

        if( count == 0 && owner.HateMap.Count > 0 && owner.TeamID != Singleton<InGameManager>.I.UserTeamId)
        {
            Singleton<InGameManager>.I.InGameUI.RequestExplamationMark(owner.statusTransform);
        }
    }
    
}
