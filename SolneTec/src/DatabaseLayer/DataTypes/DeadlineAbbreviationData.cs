/*
 * Maps one row of the deadline abbreviation table to three typed fields: the abbreviation, a
 * description and an AgendaType. InitializeFields creates the fields, InitializeFieldList gathers
 * them into the base list, and CloneFields copies them one by one from another instance. The
 * properties hand out the field objects themselves.
 */
using System;
using System.Collections.Generic;
using Norlania.DataAccess;
using Norlania.DataAccess.AbstractClasses;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.DatabaseLayer.DataTypes
{
    internal class DeadlineAbbreviationData : RecordAbstract
    {
        DataStringField _abbreviation;
        DataStringField _description;
        DataField<AgendaType> _type;

        public DeadlineAbbreviationData ( )
        {
            RecordInformation.TableName = DeadlineAbbreviationCrud.Instance.TableName;
        }

        /// <summary>
        /// The fields are created here rather than where they are declared, so InitializeFieldList
        /// must run after this method or it would add null entries to the list.
        /// </summary>
        protected override void InitializeFields()
        {
            _abbreviation = new DataStringField( "Abbreviation" );
            _description = new DataStringField( "Description" );
            _type= new DataField<AgendaType>( "Type" );
        }

        protected override void InitializeFieldList()
        {
            _dataFields = new List<IDataField>(3);
            _dataFields.Add( _abbreviation );
            _dataFields.Add( _description );
            _dataFields.Add( _type );
        }

        /// <summary>
        /// The cast throws InvalidCastException when given any other IData type.
        /// </summary>
        protected override void CloneFields(IData that)
        {
            CloneFields( (DeadlineAbbreviationData) that );
        }

        protected void CloneFields ( DeadlineAbbreviationData that )
        {
            _abbreviation = that._abbreviation.Clone();
            _description = that._description.Clone();
            _type = that._type.Clone();
        }

        public DataStringField Abbreviation
        {
            get { return _abbreviation; }
        }
        public DataStringField Description
        {
            get { return _description; }
        }
        public DataField<AgendaType> Type
        {
            get { return _type; }
        }
    }
}
