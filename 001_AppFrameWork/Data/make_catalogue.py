#!/usr/bin/env python3
"""Writes 001_AppFrameWork/src/ComplianceTestEnum.cs and 001_AppFrameWork/Data/TestDataFile.sql from the sources.

Test names: every ComplianceTestEnum.X (and Generated_TestCaseIdEnums.X) that the parts use, and every test
class of 019 and 020 (iTestCase / TCExecutionAbstract and the classes built on them). Only the files that the
parts' csprojs compile are read. Run: python3 make_catalogue.py
"""
import re, os, json, glob
root=os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)),'..','..'))
def compiled():   # every .cs of a csproj's folder and its Compile Include, less its Compile Remove (bin/obj aside)
    files=set()
    for cp in glob.glob(os.path.join(root,'0[0-9][0-9]_*','*.csproj')):
        d=os.path.dirname(cp); x=open(cp).read()
        pat=lambda kind: [os.path.join(d,p.replace('\\','/')) for p in re.findall(r'<Compile '+kind+r'="([^"]+)"',x)]
        fs=set(glob.glob(os.path.join(d,'**','*.cs'),recursive=True))
        for p in pat('Include'): fs|=set(glob.glob(p,recursive=True))
        for p in pat('Remove'): fs-=set(glob.glob(p,recursive=True))
        files|={os.path.relpath(os.path.normpath(f),root) for f in fs if not {'bin','obj'}&set(os.path.relpath(f,d).split('/')[:-1])}
    return files
built=compiled()
cls_re=re.compile(r'^\s*(?:\[[^\]]*\]\s*)*(?:(?:public|internal|private|protected|sealed|abstract|partial|static)\s+)*class\s+([A-Za-z_]\w*)(?:\s*<[^>]*>)?\s*(?::\s*([^{\n]+))?', re.M)
ns_re=re.compile(r'^\s*namespace\s+([\w.]+)', re.M)
use_re=re.compile(r'\bComplianceTestEnum\.([A-Za-z_]\w*)')
gen_re=re.compile(r'\bGenerated_TestCaseIdEnums\.([A-Za-z_]\w*)')
classes=[]  # (name, bases, ns, path)
uses={}     # name -> list of (path, ns, enclosing class)
def strip_comments(s):
    s=re.sub(r'/\*.*?\*/', lambda m: '\n'*m.group(0).count('\n'), s, flags=re.S)
    s=re.sub(r'//[^\n]*', '', s)
    return s
for d in sorted(os.listdir(root)):
    if not re.match(r'0\d\d_', d) or d.startswith('002'): continue
    for dp, dn, fn in os.walk(os.path.join(root,d)):
        dn[:] = sorted(x for x in dn if x not in ('bin','obj'))
        for f in sorted(fn):
            if not f.endswith('.cs'): continue
            p=os.path.join(dp,f); rel=os.path.relpath(p,root)
            if rel not in built: continue
            s=strip_comments(open(p,encoding='utf-8',errors='replace').read())
            nss=[(m.start(),m.group(1)) for m in ns_re.finditer(s)]
            cl=[(m.start(),m.group(1),(m.group(2) or '')) for m in cls_re.finditer(s)]
            def ns_at(pos):
                r=''
                for st,n in nss:
                    if st<=pos: r=n
                return r
            def cls_at(pos):
                r=''
                for st,n,b in cl:
                    if st<=pos: r=n
                return r
            if d in ('019_QiDataModelTPR','020_WelvoTra'):
                for st,n,b in cl:
                    bases=[x.strip().split('.')[-1] for x in b.split(',') if x.strip()]
                    classes.append((n,bases,ns_at(st),rel))
            for rx in (use_re, gen_re):
                for m in rx.finditer(s):
                    uses.setdefault(m.group(1),[]).append((rel,ns_at(m.start()),cls_at(m.start())))
# test classes: transitive over iTestCase / TCExecutionAbstract
test=set(['iTestCase','TCExecutionAbstract'])
names={}
changed=True
while changed:
    changed=False
    for n,b,ns,p in classes:
        if n not in test and any(x in test for x in b):
            test.add(n); changed=True
test-= {'iTestCase','TCExecutionAbstract'}
tc=[c for c in classes if c[0] in test]
d={'classes':tc,'uses':uses}
names=set(d['uses'])|set(c[0] for c in d['classes'])
names.discard('None'); names.discard('NONE')   # NONE (value 0) stands for both
folders={}
for n,b,ns,p in d['classes']: folders.setdefault(n,set()).add(p.split('/')[0])
for n,us in d['uses'].items():
    for p,ns,c in us: folders.setdefault(n+'#u',set()).add(p.split('/')[0])
def tpt(n):
    f=folders.get(n) or folders.get(n+'#u') or set()
    return f=={'020_WelvoTra'}
def natkey(s):
    return [(0,int(t),'') if t.isdigit() else (1,0,t) for t in re.findall(r'\d+|\D+', s)]
# The code picks tests by numeric ranges of ComplianceTestEnum, so members get fixed values:
#  018 TestValidationOffline.ExecuteOffineValidation: 1289-1562 MPP TPT (TPT engine, MPP group),
#      2543-2715 other TPT (TPT engine), 2717-3638 MPP TPR (TPR engine); any other value is "not executed".
#  019 QI_EngineTPR: 2717-3639 MPP TPR beta list; A_RPP_PING..D_1_4_4_1_19_10 MPP TPR short-name scan.
#  020 QI_EngineTPT: MPP_TD_5_1_1_PRx_BC_001..MPP_Total_TPT MPP TPT beta list.
#  020 QiTestEngine_133_TPT.positionUpdate: 1724-1727 / 1729-1732 are the 5 mm positions N, E, S, W,
#      named _1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_1-4 / _6-9 in QITestEngine2_0_1_TPT.
# Inside each block the test classes of TestExecutionFiles (what the offline engines run) come first.
homes={}
for n,b,ns,p in classes:
    if n in test: homes.setdefault(n,set()).add(p)
for n,us in uses.items():
    if n not in homes: homes[n]=set(u[0] for u in us)
def mppdir(n): return any('MPP' in seg.upper() for p in homes.get(n,()) for seg in p.split('/')[1:-1])
def tef(n, sub): return any('/src/TestExecutionFiles/'+sub+'/' in '/'+p for p in homes.get(n,()))
sentinels=['MPP_TD_5_1_1_PRx_BC_001','MPP_Total_TPT','TotalTestCount','A_RPP_PING','D_1_4_4_1_19_10']
BV='_1_7_6_5_INTERFACE_POSITIONING_MPLPFW_INT8_BV_'
bv={BV+str(k):1723+k for k in (1,2,3,4,6,7,8,9) if BV+str(k) in names}
rest=[n for n in names if n not in sentinels and n not in bv]
tpr=sorted([n for n in rest if not tpt(n)], key=natkey)
tptn=sorted([n for n in rest if tpt(n)], key=natkey)
first=lambda l,f: [n for n in l if f(n)]+[n for n in l if not f(n)]
mpp_tpr=first([n for n in tpr if 'MPP' in n.upper() or mppdir(n)], lambda n: n in test)
mpp_tpt=first([n for n in tptn if 'MPP' in n.upper() or mppdir(n)], lambda n: tef(n,'MPPTestFiles'))
qi_tpt=[n for n in tptn if n not in mpp_tpt and tef(n,'QITestFiles')]
others=[n for n in tpr if n not in mpp_tpr]+[n for n in tptn if n not in mpp_tpt and n not in qi_tpt]
ranges=[(1289,1562),(2543,2715),(2717,3639)]
value={'NONE':0}
used=set([0])|set(bv.values())|set([1728])
def put(n,v):
    assert v not in used, (n,v); value[n]=v; used.add(v)
def fill(lst,start,stop):   # from start up to stop (exclusive), skipping taken values; returns the unplaced
    v=start
    for k,n in enumerate(lst):
        while v in used and v<stop: v+=1
        if v>=stop: return lst[k:]
        put(n,v)
    return []
for n,v in bv.items(): value[n]=v
put('MPP_TD_5_1_1_PRx_BC_001',1289)
left=fill(mpp_tpt,1290,2543); assert not left
put('MPP_Total_TPT',max(value[n] for n in mpp_tpt)+1)
left=fill(qi_tpt,2543,2716)
put('A_RPP_PING',2717); put('D_1_4_4_1_19_10',3638); used.add(3639)
left_tpr=fill(mpp_tpr,2718,3638)
free=lambda v: v not in used and not any(lo<=v<=hi for lo,hi in ranges) and not 1724<=v<=1732
v=1
for n in left+others+left_tpr:
    while not free(v): v+=1
    put(n,v)
put('TotalTestCount',max(used)+1)
order=sorted(value,key=value.get)
assert len(order)==len(set(order))==len(names)+1
print('MPP TPT %d (%d-%d), other TPT %d in 2543-2715 (%d left out), MPP TPR %d (%d left out), rest %d'%(len(mpp_tpt),value[mpp_tpt[0]],value['MPP_Total_TPT'],len(qi_tpt)-len(left),len(left),len(mpp_tpr)-len(left_tpr),len(left_tpr),len(others)))
out=['namespace AppFrameWork','{','    /// <summary>',
'    /// One member per test name the code uses: the test classes of the TPR and TPT parts and the',
'    /// sub-tests they run. A member\'s name is its test class name and the TEST_NAME of its rows in',
'    /// TestDataFile.db. NONE (0) means no test. The values follow the ranges the code routes by:',
'    /// 1289-1562 MPP TPT (MPP_TD_5_1_1_PRx_BC_001 up to MPP_Total_TPT), 2543-2715 other TPT,',
'    /// 2717-3638 MPP TPR (A_RPP_PING up to D_1_4_4_1_19_10), 1724-1732 the 5 mm positioning tests;',
'    /// every other test lies outside them. TotalTestCount is last.',
'    /// </summary>','    public enum ComplianceTestEnum','    {']
out+=['        %s = %d,'%(n,value[n]) for n in order]
out[-1]=out[-1].rstrip(',')
out+=['    }','}','']
open(os.path.join(root,'001_AppFrameWork/src/ComplianceTestEnum.cs'),'w',newline='\n').write('\n'.join(out))
def strip(s):
    s=re.sub(r'/\*.*?\*/','',s,flags=re.S); return re.sub(r'//[^\n]*','',s)
def enum_members(path, ename):
    s=strip(open(os.path.join(root,path)).read())
    m=re.search(r'enum\s+'+ename+r'\b[^{]*\{(.*?)\}', s, re.S)
    body=m.group(1); out=[]; val=-1; desc=None
    for part in re.split(r',', re.sub(r'\[(?![^\]]*Description)[^\]]*\]','',body)):
        dm=re.search(r'Description\("([^"]*)"\)', part)
        part2=re.sub(r'\[[^\]]*\]','',part).strip()
        if not part2: continue
        nm=re.match(r'([A-Za-z_]\w*)\s*(?:=\s*(.+))?$', part2, re.S)
        if not nm: continue
        if nm.group(2) is not None:
            try: val=int(nm.group(2).strip(),0)
            except: val=dict((n,v) for n,v,_ in out).get(nm.group(2).strip(), val+1)
        else: val+=1
        out.append((nm.group(1), val, dm.group(1) if dm else None))
    return out
chapters=[n for n,_,_ in enum_members('001_AppFrameWork/src/CTS_ChapterGroup.cs','CTS_ChapterGroup')]
coils=enum_members('001_AppFrameWork/src/CoilType.cs','CoilType')
coilnames=set(n for n,_,_ in coils)
VERS=['V_1_2_4','V_1_3_3','Quavilor_PPDE','Quavilor_PPDE_2_0','V_2_0_1','V_2_1','V_2_2_1','MPP_V2_0_1','MPP','MPP_V2_1','MPP_V2_2_1','V_2_0_0','V_2_3_1','MPP_V2_3_1']
def version(ns):
    segs=ns.split('.')
    for i,s in enumerate(segs):
        if s in VERS: return s,i
        if s=='MPP_V2_2': return 'MPP_V2_2_1',i
    for i,s in enumerate(segs):
        mpp='MPP' in s
        if re.search(r'V_?1_?3_?[23]$',s): return 'V_1_3_3',None
        if re.search(r'V_?2_0_1$',s): return ('MPP_V2_0_1' if mpp else 'V_2_0_1'),None
        if re.search(r'V_?2_1$',s): return ('MPP_V2_1' if mpp else 'V_2_1'),None
        if s.startswith('QuavilorPPDEV2') or s=='ZaldeTec': return 'Quavilor_PPDE_2_0',None
        if s.startswith('Quavilor_PPDE'): return 'Quavilor_PPDE',None
    for s in segs:
        if s in ('MPPTestCases','MPP_Development'): return 'MPP',None
        if s=='QITestCases': return 'V_1_2_4',None
    return 'V_2_1',None
def info(folder, ns, name=''):
    v,i=version(ns); segs=ns.split('.')
    if i is not None and 'TestExecutionFiles' in segs and i+1<len(segs): ch=segs[i+1]
    elif segs[-1] in chapters: ch=segs[-1]
    else: ch='NONE'
    mpp='MPP' in ns or 'MPP' in name
    # The TPT test list (ModuleHelperTPT.GetDefaultTestCaseFilterInfo) asks for the TPT hardware, MPP_TPT, in
    # both TPT modes; C3_TPT only for an MPP-supporting-BPP TTV test, which no class here is.
    hw={'019_QiDataModelTPR':('MPP_TPR' if mpp else 'C3_TPR'),'020_WelvoTra':'MPP_TPT'}.get(folder,'C3_TPR')
    return hw,v,ch
coilcache={}
def coil_of(path):
    if path not in coilcache:
        s=strip(open(os.path.join(root,path),errors='replace').read())
        coilcache[path]=next((m for m in re.findall(r'\bCoilType\.([A-Za-z_]\w*)',s) if m in coilnames),None)
    return coilcache[path]
classinfo={}
for n,b,ns,p in d['classes']:
    classinfo.setdefault(n,[])
    if all(x[1]!=ns for x in classinfo[n]): classinfo[n].append((p,ns))
rows=[]
for name in order[1:]:
    homes=[]  # (path, ns, parent)
    if name in classinfo:
        homes=[(p,ns,None) for p,ns in classinfo[name]]
    else:
        us=d['uses'][name]
        inside=[u for u in us if u[2] in classinfo and u[2]!=name]
        if inside:
            p,ns,c=inside[0]   # the test class that runs it, as declared in that file if it is
            cp,cns=next((x for x in classinfo[c] if x[0]==p), classinfo[c][0])
            homes=[(cp,cns,c)]
        else:
            p,ns,c=us[0]; homes=[(p,ns,None)]
    for p,ns,parent in homes:
        hw,v,ch=info(p.split('/')[0],ns,name if (name not in classinfo and parent is None) else '')
        txt=(name+'.'+ns).upper()
        # The TPT runner runs a test only for the profiles ModuleHelperTPT.GetSupportedProfileAndLicense_TPT
        # names; BPP_5W is the one every BPP and EPP receiver of its certifications has.
        pp='MPP' if 'MPP' in txt else 'EPP' if 'EPP' in txt else 'BPP_5W' if p.startswith('020_') else 'BPP'
        rows.append(dict(TEST_NAME=name,HW_TYPE=hw,CTS_VERSION=v,CHAPTER_NAME=ch,PARENT_TESTCASE=parent,POWER_PROFILE=pp,COIL_TYPE=coil_of(p)))
for i,r in enumerate(rows,1):
    r['ID']=i
    toks=r['TEST_NAME'].split('_'); st=None
    for j,t in enumerate(toks):
        if t.isdigit() and len(t)<=9:
            st=j; break
    if st is None:
        r['TESTCASE_ID']=str(i); r['TC_SHORT_NAME']=r['TEST_NAME']
    else:
        e=st
        while e<len(toks) and toks[e].isdigit() and len(toks[e])<=9: e+=1
        tid='.'.join(toks[st:e]); pre=toks[:st]
        if pre and pre[-1].upper() in ('TD','TC','TEST'): pre=pre[:-1]
        label='_'.join(x for x in pre+toks[e:] if x)
        r['TESTCASE_ID']=tid; r['TC_SHORT_NAME']=(tid+' '+label).strip()
def q(v):
    if v is None: return 'NULL'
    if isinstance(v,int): return str(v)
    return "'"+str(v).replace("'","''")+"'"
extra_ch=[]
for r in rows:
    if r['CHAPTER_NAME'] not in chapters and r['CHAPTER_NAME'] not in extra_ch: extra_ch.append(r['CHAPTER_NAME'])
L=[]
L.append("""-- TestDataFile.db: the test catalogue that EnumHelper, DBHelper and the test lists read.
-- Table and view names are the SQLiteORM.TableViewName members; columns are the properties of the
-- row models in 022_SQLiteORM/src/C3Models (every property must exist as a column).
-- One QI_TESTCASES row per test class (per namespace it is declared in) and per other
-- ComplianceTestEnum member; HW_TYPE, CTS_VERSION and CHAPTER_NAME come from the folder (namespace)
-- of the test class, or of the test class that runs the sub-test (PARENT_TESTCASE).
-- Descriptions are the test names with spaces; licence, position, RFO and valmedex tables are empty.
-- AppFrmWrk carries this file as a resource and DBHelper.CreateTestDataFile runs it once when
-- TestDataFile.db is missing next to the program.
BEGIN;
CREATE TABLE QI_TESTCASES (ID INTEGER PRIMARY KEY, TEST_NAME TEXT NOT NULL, TEST_DESCRIPTION TEXT,
  HW_TYPE TEXT NOT NULL, CTS_VERSION TEXT NOT NULL, POWER_PROFILE TEXT, COIL_TYPE TEXT,
  CHAPTER_NAME TEXT, PARENT_TESTCASE TEXT, REQUIRED_DMA TEXT DEFAULT 'DMA_ALL', COIL_POSITION TEXT,
  FOD_POSITION TEXT, RFO_POSITION TEXT, RFO_POSITION_C3_TPR TEXT, MCPE_COIL_POSITION TEXT,
  MCPM_COIL_POSITION TEXT, APP_COIL_POSITION TEXT, SUBTESTCASE_ID TEXT,
  IS_SS_ENABLED_TEST INTEGER DEFAULT 0, TESTTAGS TEXT, TESTSTOP_IF_NOPING INTEGER DEFAULT 0,
  TESTCASE_ID TEXT NOT NULL, TC_SHORT_NAME TEXT, TC_STATUS TEXT, DESCRIPTION TEXT, POWERMODES TEXT,
  TESTCASEDEPENDENCY TEXT, ESDFCONDITION TEXT DEFAULT '{}', NOTALINFO INTEGER DEFAULT 0,
  SUBSTANTIALTESTCASE INTEGER DEFAULT 0, SUBSTANTIALCONDITION TEXT);
CREATE VIEW VIEW_QI_COMPLETE_TESTCASES_DETAILS AS SELECT * FROM QI_TESTCASES;
CREATE TABLE TABLE_QI_CTS_CHAPTER (ID INTEGER PRIMARY KEY, CHAPTER_NAME TEXT NOT NULL, CHAPTER_DESCRIPTION TEXT);
CREATE VIEW VIEW_QI_CHAPTER_SEQUENCE_INFO AS SELECT MIN(t.ID) AS ID, c.ID AS SEQUENCEORDER,
  t.CTS_VERSION AS CTS_VERSION, t.HW_TYPE AS HW_TYPE, t.CHAPTER_NAME AS CHAPTER_NAME
  FROM QI_TESTCASES t JOIN TABLE_QI_CTS_CHAPTER c ON c.CHAPTER_NAME = t.CHAPTER_NAME
  GROUP BY t.CTS_VERSION, t.HW_TYPE, t.CHAPTER_NAME;
CREATE TABLE QI_CTS_VERSION (ID INTEGER PRIMARY KEY, CTS_VERSION TEXT NOT NULL, CTS_DESCRIPTION TEXT);
CREATE VIEW VIEW_QI_CTS_VERSION AS SELECT * FROM QI_CTS_VERSION;
CREATE TABLE TABLE_QI_COIL_TYPE (ID INTEGER PRIMARY KEY, COIL_TYPE TEXT NOT NULL, DESCRIPTION TEXT,
  COIL_VOLTAGE TEXT, COIL_MODULATION TEXT, COIL_LOAD TEXT, PT_PHASE_LOAD TEXT, RP_OFFSET TEXT, COIL_ID TEXT);
CREATE TABLE TABLE_QI_COIL_POS (ID INTEGER PRIMARY KEY, COIL_POSITION TEXT, APPMODE TEXT);
CREATE TABLE TABLE_QI_APP_POSITION (ID INTEGER PRIMARY KEY, APP_COIL_POSITION TEXT);
CREATE TABLE TABLE_QI_MCP_EAST_POSITION (ID INTEGER PRIMARY KEY, MCPE_COIL_POSITION TEXT);
CREATE TABLE TABLE_QI_MCP_MAIN_POSITION (ID INTEGER PRIMARY KEY, MCPM_COIL_POSITION TEXT);
CREATE TABLE TABLE_QI_RFO_POS (ID INTEGER PRIMARY KEY, RFO_ENUM TEXT, RFO_COIL INTEGER, FOREIGN_OBJECT TEXT,
  RADIAL_OFFSET_OF_TPR REAL, DISTANCE_BETWEEN_INTERFACE_SURFACES REAL, RADIAL_OFFSET_OF_RFO REAL, MAXIMUM_TEMPERATURE INTEGER);
CREATE TABLE TABLE_QI_LICENSE (ID INTEGER PRIMARY KEY, BYTENUMBER INTEGER, BITNUMBER INTEGER, FRAMID TEXT,
  LICENSEUSAGE TEXT, LICENSETYPE TEXT, CTSDESCRIPTION TEXT, DISPLAYDESCRIPTION TEXT, POWERPROFILE TEXT, LASTLOGINTIME TEXT);
CREATE TABLE TABLE_QI_PROPRIETARY AS SELECT * FROM TABLE_QI_LICENSE;
CREATE TABLE TABLE_QI_PPM_TPT AS SELECT * FROM TABLE_QI_LICENSE;
CREATE TABLE TABLE_QI_APPLICABILITY_CONDTION (ID INTEGER PRIMARY KEY, DESCRIPTION TEXT, ESDFCONDITION TEXT);
CREATE TABLE TABLE_QI_VALMEDEX_DETAILS (ID INTEGER PRIMARY KEY, NOTICENUMBER TEXT, PR_CR TEXT, POWER_PROFILE TEXT,
  ISSUED_DATE TEXT, VALID_DATE TEXT, NOTALAPPLICABILITY INTEGER);
CREATE TABLE TABLE_QI_VALMEDEX_MAPPING (ID INTEGER PRIMARY KEY, NOTALCOLLECTION TEXT);
CREATE VIEW VIEW_QI_VALMEDEX_INFO AS SELECT v.ID AS ID, v.NOTICENUMBER AS NOTICENUMBER, v.PR_CR AS PR_CR,
  v.POWER_PROFILE AS POWER_PROFILE, v.ISSUED_DATE AS ISSUED_DATE, v.VALID_DATE AS VALID_DATE,
  v.NOTICENUMBER AS DISPLAYDATA, NULL AS TOOLTIP, NULL AS CTS_VERSION, NULL AS HW_TYPE,
  NULL AS ESDFCONDITION, NULL AS STATUS FROM TABLE_QI_VALMEDEX_DETAILS v;""")
L.append("INSERT INTO QI_CTS_VERSION (ID, CTS_VERSION) VALUES\n"+",\n".join("(%d,%s)"%(i+1,q(v)) for i,v in enumerate(VERS))+";")
L.append("UPDATE QI_CTS_VERSION SET CTS_DESCRIPTION = replace(CTS_VERSION, '_', '.');")
L.append("INSERT INTO TABLE_QI_CTS_CHAPTER (ID, CHAPTER_NAME) VALUES\n"+",\n".join("(%d,%s)"%(i+1,q(v)) for i,v in enumerate(chapters+extra_ch))+";")
L.append("UPDATE TABLE_QI_CTS_CHAPTER SET CHAPTER_DESCRIPTION = replace(CHAPTER_NAME, '_', ' ');")
L.append("INSERT INTO TABLE_QI_COIL_TYPE (ID, COIL_TYPE, DESCRIPTION, COIL_ID) VALUES\n"+",\n".join("(%d,%s,%s,%s)"%(i+1,q(n),q(ds if ds is not None else n.replace('_',' ')),q(str(v))) for i,(n,v,ds) in enumerate(coils))+";")
cols=['ID','TEST_NAME','HW_TYPE','CTS_VERSION','CHAPTER_NAME','PARENT_TESTCASE','POWER_PROFILE','COIL_TYPE','TESTCASE_ID','TC_SHORT_NAME']
for k in range(0,len(rows),500):
    L.append("INSERT INTO QI_TESTCASES (%s) VALUES\n"%', '.join(cols)+",\n".join("("+",".join(q(r[c]) for c in cols)+")" for r in rows[k:k+500])+";")
L.append("UPDATE QI_TESTCASES SET TEST_DESCRIPTION = replace(TEST_NAME, '_', ' ');")
L.append('COMMIT;')
os.makedirs(os.path.join(root,'001_AppFrameWork/Data'),exist_ok=True)
open(os.path.join(root,'001_AppFrameWork/Data/TestDataFile.sql'),'w',newline='\n').write('\n'.join(L)+'\n')
