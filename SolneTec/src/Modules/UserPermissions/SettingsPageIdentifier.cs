/*
 * Defines named settings pages, each carrying a fixed Guid Id plus Group and Name strings, all
 * reached through static members of this class. SettingsPermissions.MayEdit takes one of these,
 * either directly or through ISettings.Identifier, and passes only its Id to
 * WhiteList.IsWhiteListed, so the Id alone decides access. The members up to EConnectIntegration
 * are getter properties that build a new instance on every read, while the members from
 * ActivitiesInput on are static fields that each hold one shared instance. The class does not
 * override Equals, so code that compares identifiers should compare Id rather than use ==.
 */
using System;

namespace SolneTec.Modules.UserPermissions
{
    public class SettingsPageIdentifier
    {
        /// <summary>
        /// Each page has a fixed Id, and whitelist matching goes through this value. Changing a
        /// literal below changes what is passed to IsWhiteListed, and two pages given the same Id
        /// would pass or fail together.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Several pages in different groups share a Name, for example the Relaties and Dossier
        /// pages both named Extra velden. Only Group and Name together tell them apart as text.
        /// </summary>
        public string Group { get; set; }
        /// <summary>
        /// The page's label within its Group; no permission check in this code reads it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Being private, the constructor means instances only come from the static members here.
        /// The public setters still let a holder change Id, Group or Name on an instance.
        /// </summary>
        private SettingsPageIdentifier() { }

        /// <summary>
        /// This member is getter-based, so every read runs the initializer again. As a result,
        /// OfficeNameAndAddress == OfficeNameAndAddress is false because the two objects are
        /// distinct, even though their Ids are equal, and changing a returned object affects only
        /// that instance.
        /// </summary>
        public static SettingsPageIdentifier OfficeNameAndAddress
        {
            get
            {
                // Each read parses the Guid string again. new Guid throws FormatException for a
                // malformed string, and for a getter member that surfaces at the read itself.
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("280e02e6-7762-4ac4-b3b0-0eeef6759260"),
                    Group = "Kantoor",
                    Name = "Naam en adres"
                };
            }
        }

        /// <summary>
        /// Like every getter member, this hands out a fresh object per read, so holding one and
        /// later comparing it by reference to another read of Users gives false.
        /// </summary>
        public static SettingsPageIdentifier Users
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("305d49de-d6cb-4ac0-9a11-f78d00f824b0"),
                    Group = "Kantoor",
                    Name = "Medewerkers"
                };
            }
        }

        public static SettingsPageIdentifier FeePolicies
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("bbe4e19d-a38d-498f-a5dd-5ed2395ab968"),
                    Group = "Kantoor",
                    Name = "Tariefbeleid"
                };
            }
        }

        public static SettingsPageIdentifier LegalStructure
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("6ffed0a0-5677-4f05-890e-93e27248ad43"),
                    Group = "Kantoor",
                    Name = "Rechtsvorm"
                };
            }
        }

        public static SettingsPageIdentifier NumberingSystem
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("8ceb05d9-0c1f-4632-bd25-b1feea79f40a"),
                    Group = "Kantoor",
                    Name = "Nummering"
                };
            }
        }

        public static SettingsPageIdentifier Licenses
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("4c54de38-7227-4bd1-aa37-9dd760abb65a"),
                    Group = "Kantoor",
                    Name = "Licentie"
                };
            }
        }

        /// <summary>
        /// This starts a different Group. Members are listed group by group, but the Group string
        /// is the only thing that groups them.
        /// </summary>
        public static SettingsPageIdentifier Labels
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("dddd294e-e8e9-42f8-9220-4196437baa83"),
                    Group = "Gebruiksinstellingen",
                    Name = "Labels"
                };
            }
        }

        /// <summary>
        /// The Relaties pages follow. RelationCategories and CasesCategories share the Name
        /// Categorieën, and RelationExtraFields and CasesExtraFields share Extra velden, so only
        /// Group and Id distinguish them.
        /// </summary>
        public static SettingsPageIdentifier ClientIdentification
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("474a960e-e4aa-4fbb-8b12-dfa4ccdb1fd2"),
                    Group = "Relaties",
                    Name = "Identificatie"
                };
            }
        }

        public static SettingsPageIdentifier RelationRoles
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("446456d7-c0fe-45d6-b47b-15c6a0b1f8aa"),
                    Group = "Relaties",
                    Name = "Rollen"
                };
            }
        }

        public static SettingsPageIdentifier RelationCategories
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("8d1c7d21-dd11-455c-b0cc-a1362b35b56e"),
                    Group = "Relaties",
                    Name = "Categorieën"
                };
            }
        }

        public static SettingsPageIdentifier RelationExtraFields
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("8d4a6ef7-fc13-482b-967f-eaa20337a831"),
                    Group = "Relaties",
                    Name = "Extra velden"
                };
            }
        }

        /// <summary>
        /// The Name Invoerscherm also appears on ActivitiesInput and AgendaInput. Each has its own
        /// Id, so the value passed to IsWhiteListed differs for each of the three.
        /// </summary>
        public static SettingsPageIdentifier CasesInput
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("b70193cc-ca29-4f48-8b78-98871785cd13"),
                    Group = "Dossier",
                    Name = "Invoerscherm"
                };
            }
        }

        public static SettingsPageIdentifier CasesCategories
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("a69c3736-4bcd-4419-82d7-4e203ea97c7a"),
                    Group = "Dossier",
                    Name = "Categorieën"
                };
            }
        }

        public static SettingsPageIdentifier CasesPhases
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("fc873960-8b09-4cac-aded-cd3d5491b315"),
                    Group = "Dossier",
                    Name = "Extra fasen"
                };
            }
        }

        public static SettingsPageIdentifier CasesExtraFields
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("4aedbbc7-c853-452f-b0fe-34f153a40c5c"),
                    Group = "Dossier",
                    Name = "Extra velden"
                };
            }
        }

        /// <summary>
        /// The Documentenbeheer pages run from here through MicrosoftOutlookIntegration. Like the
        /// pages above, each read yields a fresh object.
        /// </summary>
        public static SettingsPageIdentifier DmsCaseFolders
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("f29f334c-f1c2-4b58-9731-06448bfada8d"),
                    Group = "Documentenbeheer",
                    Name = "Dossiermappen"
                };
            }
        }

        public static SettingsPageIdentifier DmsSubFolders
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("ca0ac17e-a659-43ca-ad83-1910b491be4f"),
                    Group = "Documentenbeheer",
                    Name = "Submappen"
                };
            }
        }

        public static SettingsPageIdentifier DmsInvoicesAndReminders
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("8fa12617-c3ae-41ba-af84-f4045d7046b6"),
                    Group = "Documentenbeheer",
                    Name = "Declaraties en herinnerinen"
                };
            }
        }

        public static SettingsPageIdentifier DmsDocumentTemplates
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("1697eddb-ff15-4d9b-a807-5721cc1c9cbc"),
                    Group = "Documentenbeheer",
                    Name = "Word-modellen"
                };
            }
        }

        public static SettingsPageIdentifier DmsEmailTemplates
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("2a69fb1d-7e4d-48f3-9a22-72b6dc6282b6"),
                    Group = "Documentenbeheer",
                    Name = "Outlook-modellen"
                };
            }
        }

        public static SettingsPageIdentifier DmsSearch
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("b63d3900-4167-4710-bc0a-9b30086d7632"),
                    Group = "Documentenbeheer",
                    Name = "Zoeken"
                };
            }
        }

        public static SettingsPageIdentifier EponaDmsForLegalIntegration
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("84dc3e18-9721-4421-8a0f-53517df4acc8"),
                    Group = "Documentenbeheer",
                    Name = "Epona DMSforLegal"
                };
            }
        }

        public static SettingsPageIdentifier MicrosoftOutlookIntegration
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("43c92f7b-c928-4065-867a-6523a35142aa"),
                    Group = "Documentenbeheer",
                    Name = "Microsoft Outlook"
                };
            }
        }

        /// <summary>
        /// The Koppelingen group holds only this page and EConnectIntegration.
        /// </summary>
        public static SettingsPageIdentifier VoipIntegration
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("0e707e5e-a46c-4639-89cf-a5297cf5e747"),
                    Group = "Koppelingen",
                    Name = "VoIP"
                };
            }
        }

        /// <summary>
        /// This is the last getter-based member; every member after it is a static field.
        /// </summary>
        public static SettingsPageIdentifier EConnectIntegration
        {
            get
            {
                return new SettingsPageIdentifier()
                {
                    Id = new Guid("e214912e-e922-4e2f-8c8f-3fe2b25ce962"),
                    Group = "Koppelingen",
                    Name = "eConnect"
                };
            }
        }

        /// <summary>
        /// Field-based members are created once, when the class initializes, and every access
        /// returns that same object, so ActivitiesInput == ActivitiesInput is true, unlike with the
        /// getter members. A malformed Guid literal in any field initializer would fail type
        /// initialization, raising TypeInitializationException on first use of any static member,
        /// getters included.
        /// </summary>
        public static SettingsPageIdentifier ActivitiesInput = new SettingsPageIdentifier()
        {
            Id = new Guid("209489ef-be98-402a-93f9-43e1a3354e5a"),
            Group = "Tijdregels",
            Name = "Invoerscherm"
        };

        /// <summary>
        /// The field is not readonly and the properties have public setters. Assigning this field,
        /// or setting Id on the object it holds, therefore changes what every later reader sees.
        /// </summary>
        public static SettingsPageIdentifier ActivitiesShortcuts = new SettingsPageIdentifier()
        {
            Id = new Guid("aa534452-f024-4f6d-89ed-3e8be3d9e7ca"),
            Group = "Tijdregels",
            Name = "Afkortingen"
        };

        public static SettingsPageIdentifier ActivitiesTimeUnits = new SettingsPageIdentifier()
        {
            Id = new Guid("5035c4b7-847f-4fda-9959-bc2efd43bd79"),
            Group = "Tijdregels",
            Name = "Tijdseenheden"
        };

        /// <summary>
        /// Static field initializers run in textual order, but none of them reads another field, so
        /// their order does not change any value.
        /// </summary>
        public static SettingsPageIdentifier Stopwatch = new SettingsPageIdentifier()
        {
            Id = new Guid("e1cc29b7-d789-405e-ab83-477d62335f75"),
            Group = "Tijdregels",
            Name = "Stopwatch"
        };

        /// <summary>
        /// This shares the Name Afkortingen with ActivitiesShortcuts and AgendaShortcuts; only
        /// Group and Id tell the three apart.
        /// </summary>
        public static SettingsPageIdentifier DisbursementsShortcuts = new SettingsPageIdentifier()
        {
            Id = new Guid("3f7d42b9-5970-40bd-a477-0bbaef032fad"),
            Group = "Verschotten",
            Name = "Afkortingen"
        };

        /// <summary>
        /// The Declaraties pages start here. InvoiceLayout, InvoiceHead and InvoiceTexts reuse the
        /// Names Opmaak, Kopteksten and Standaard teksten, which the Herinnering fields
        /// RemindersLayout, RemindersHead and RemindersText also carry.
        /// </summary>
        public static SettingsPageIdentifier InvoiceLayout = new SettingsPageIdentifier()
        {
            Id = new Guid("726fda86-cd26-4eed-8038-b0e786eaa549"),
            Group = "Declaraties",
            Name = "Opmaak"
        };

        public static SettingsPageIdentifier SpecificationLayout = new SettingsPageIdentifier()
        {
            Id = new Guid("9c7cad41-edc4-4d08-b8e7-6e04b7f75d2b"),
            Group = "Declaraties",
            Name = "Specificatie"
        };

        public static SettingsPageIdentifier InvoiceHead = new SettingsPageIdentifier()
        {
            Id = new Guid("33003663-47ff-4e5c-9afe-aa8a00a9783e"),
            Group = "Declaraties",
            Name = "Kopteksten"
        };

        public static SettingsPageIdentifier InvoiceTexts = new SettingsPageIdentifier()
        {
            Id = new Guid("042cde92-3c3d-42d2-94fa-0f365a2fed16"),
            Group = "Declaraties",
            Name = "Standaard teksten"
        };

        public static SettingsPageIdentifier InvoiceVat = new SettingsPageIdentifier()
        {
            Id = new Guid("847b281e-4f87-49a8-aaf2-a1a8ffeedf71"),
            Group = "Declaraties",
            Name =  "Btw"
        };

        /// <summary>
        /// This page sits in the Declaraties group; its member name has no effect on grouping,
        /// which comes only from the Group string.
        /// </summary>
        public static SettingsPageIdentifier Insolvencies = new SettingsPageIdentifier()
        {
            Id = new Guid("ac67cdc2-59a8-4f72-9cf2-9f5bf6ed1c31"),
            Group = "Declaraties",
            Name = "Insolventies"
        };

        public static SettingsPageIdentifier InvoicesEmail = new SettingsPageIdentifier()
        {
            Id = new Guid("f071022c-a9ef-418b-874c-1f245fbf3958"),
            Group = "Declaraties",
            Name = "E-factuur"
        };

        /// <summary>
        /// These are the Herinnering pages. Because fields hand back the same instance, a reference
        /// kept from RemindersLayout still compares equal to a later read of it, which never
        /// happens with the getter members.
        /// </summary>
        public static SettingsPageIdentifier RemindersLayout = new SettingsPageIdentifier()
        {
            Id = new Guid("018e3f6a-d6dc-4280-bc44-58e3c13de454"),
            Group = "Herinnering",
            Name = "Opmaak"
        };

        public static SettingsPageIdentifier RemindersHead = new SettingsPageIdentifier()
        {
            Id = new Guid("3ae5569a-b350-4f53-a8f1-384ac92e4ecc"),
            Group = "Herinnering",
            Name = "Kopteksten"
        };

        public static SettingsPageIdentifier RemindersText = new SettingsPageIdentifier()
        {
            Id = new Guid("11aea57c-08c4-4aa9-b829-34a926ffda5d"),
            Group = "Herinnering",
            Name = "Standaard teksten"
        };

        public static SettingsPageIdentifier RemindersAdditionalCosts = new SettingsPageIdentifier()
        {
            Id = new Guid("d62b0a6a-2f60-47d3-bb7b-b86f63d356b7"),
            Group = "Herinnering",
            Name = "Termijnen en kosten"
        };

        public static SettingsPageIdentifier RemindersEmail = new SettingsPageIdentifier()
        {
            Id = new Guid("a0b6bb6d-1ffc-4b62-8ce5-be84fcd8d2d8"),
            Group = "Herinnering",
            Name = "E-herinnering"
        };

        /// <summary>
        /// The ampersand in this Group string is literal text and is compared as part of it.
        /// </summary>
        public static SettingsPageIdentifier AgendaShortcuts = new SettingsPageIdentifier()
        {
            Id = new Guid("56ac5435-fb7c-465b-bd02-ea5d8ec2ae39"),
            Group = "Termijnen & Agenda",
            Name = "Afkortingen"
        };

        public static SettingsPageIdentifier AgendaTabToday = new SettingsPageIdentifier()
        {
            Id = new Guid("d0ad7aa7-d647-435a-9708-022256c38799"),
            Group = "Termijnen & Agenda",
            Name = "Ixmemex Vandaag"
        };

        public static SettingsPageIdentifier AgendaInput = new SettingsPageIdentifier()
        {
            Id = new Guid("76647945-23d4-4529-84c8-d2efb0faa947"),
            Group = "Termijnen & Agenda",
            Name = "Invoerscherm"
        };

        /// <summary>
        /// These are the Boekhouding pages. They are checked like every other page, by Id alone.
        /// </summary>
        public static SettingsPageIdentifier AccountingBooks = new SettingsPageIdentifier()
        {
            Id = new Guid("5aaa9feb-c352-4f2c-8c22-52a492460246"),
            Group = "Boekhouding",
            Name = "Grootboekrekeningen"
        };

        public static SettingsPageIdentifier AccountingLiveIntegration = new SettingsPageIdentifier()
        {
            Id = new Guid("c23ca827-63ea-40f1-9263-6053d84edd03"),
            Group = "Boekhouding",
            Name = "Live-koppeling"
        };

        public static SettingsPageIdentifier AccountingEmailIntegration = new SettingsPageIdentifier()
        {
            Id = new Guid("b7376691-f197-4037-a2fa-c94a8b8b83e5"),
            Group = "Boekhouding",
            Name = "E-mail-koppeling"
        };

        /// <summary>
        /// The Geavanceerd pages come last. SettingsPermissions applies no extra rule to them; they
        /// pass or fail through the same Id check as every page above.
        /// </summary>
        public static SettingsPageIdentifier DatabaseServer = new SettingsPageIdentifier()
        {
            Id = new Guid("03e69223-4d5d-4020-af94-fa8f0c809f06"),
            Group = "Geavanceerd",
            Name = "Server"
        };

        public static SettingsPageIdentifier DatabaseMaintenance = new SettingsPageIdentifier()
        {
            Id = new Guid("e5cf29a6-0c8c-4b80-88ff-1f5aacb11642"),
            Group = "Geavanceerd",
            Name = "Database"
        };

        public static SettingsPageIdentifier CopyrightNotice = new SettingsPageIdentifier()
        {
            Id = new Guid("4a2377d0-4424-4a00-83a3-90f3994cd40b"),
            Group = "Geavanceerd",
            Name = "Versie"
        };

        /// <summary>
        /// Adding a page means adding a member here with a new Guid literal, in either the getter
        /// form (a new object per read) or the field form (one shared object).
        /// </summary>
        public static SettingsPageIdentifier DefinitionOfLocal = new SettingsPageIdentifier()
        {
            Id = new Guid("28b34b5d-f36d-4db2-b045-df722057fb1c"),
            Group = "Geavanceerd",
            Name = "Overig"
        };
    }
}
